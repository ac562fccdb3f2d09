/*
 * Creates item transactions selected by a query: check-in, check-out, move, disposal and transfer,
 * each with organization and user ids. The generic argument of TransactionByQuery fixes which
 * transaction type each method accepts.
 */
using System.Threading.Tasks;
using Core.Db.Models;

namespace Core.Helpers.Transactions
{
    public interface IItemTransactionByQueryHelper
    {
        Task CreateCheckin(TransactionByQuery<CheckIn> query, long orgId, long userId);
        Task CreateCheckout(TransactionByQuery<CheckOut> query, long orgId, long userId);
        Task CreateMove(TransactionByQuery<Move> query, long orgId, long userId);
        Task CreateDisposal(TransactionByQuery<Disposal> query, long orgId, long userId);
        Task CreateTransfer(TransactionByQuery<Transfer> transferByQuery, long orgId, long userId);
    }
}
