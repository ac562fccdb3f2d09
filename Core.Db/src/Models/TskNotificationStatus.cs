/*
 * Task notification triggers; Created is 0, the default.
 */
namespace Core.Db.Models;

public enum TskNotificationStatus
{
    Created = 0,
    Opened = 1,
    Updated = 2,
    Closed = 3,
    Assigned = 4
}
