/*
 * Base contract for a settable long Id; several interfaces here extend it.
 */
namespace Core.Db.Helpers;

public interface IEntity
{
    long Id { get; set; }
}
