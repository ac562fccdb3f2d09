/*
 * Tag ownership scope, organization, group or user, numbered from 1.
 */
namespace Core.Db.Models;

public enum TagUsedBy
{
    Organization = 1,
    Group = 2,
    User = 3
}
