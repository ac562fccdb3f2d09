/*
 * Bulk transaction job states; Queued is 0, the default.
 */
namespace Core.Db.Models.TransactionByQuery;

public enum TransactionByQueryStatusEnum
{
    Queued = 0,
    InProgress = 1,
    Complete = 2,
    Canceled = 3,
    Error = 4
}
