/*
 * Project states numbered 1 to 4; zero matches no member.
 */
namespace Core.Db.Models;

public enum ProjectStatuses
{
    New = 1,
    Active = 2,
    OnHold = 3,
    Inactive = 4
}
