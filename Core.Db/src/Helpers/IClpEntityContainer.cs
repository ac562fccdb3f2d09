/*
 * Lets a wrapper expose the ICLPEntity it holds, read-only.
 */
namespace Core.Db.Helpers;

public interface IClpEntityContainer
{
    ICLPEntity Entity { get; }
}
