/*
 * Transaction kinds a query-driven job can apply; CheckIn is 0.
 */
namespace Core.Db.Models.TransactionByQuery;

public enum TransactionByQueryTypeEnum
{
    CheckIn = 0,
    CheckOut = 1,
    Dispose = 2,
    Move = 3,
    Transfer = 4
}
