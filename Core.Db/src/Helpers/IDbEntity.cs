/*
 * Anything that reports, by id, the organization it belongs to.
 */
namespace Core.Db.Helpers;

public interface IDbEntity
{
    long OrganizationId { get; }
}
