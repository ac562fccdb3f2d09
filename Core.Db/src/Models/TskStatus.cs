/*
 * Task states numbered 1 to 6; a zero value matches none.
 */
namespace Core.Db.Models;

public enum TskStatus
{
    New = 1,
    InProgress = 2,
    Closed = 3,
    Escalated = 4,
    PendingApproval = 5,
    Approved = 6
}
