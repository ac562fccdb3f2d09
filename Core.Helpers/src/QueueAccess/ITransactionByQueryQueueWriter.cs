/*
 * Queues by-query item transactions through five void methods, one each for check-in, check-out,
 * move, disposal and transfer. Each method takes its own request type.
 */
namespace Core.Helpers.QueueAccess
{
    public interface ITransactionByQueryQueueWriter
    {
        void QueueItemCheckinRequest(ItemTransactionByQueryCheckinRequest request);
        void QueueItemCheckoutRequest(ItemTransactionByQueryCheckoutRequest request);
        void QueueItemMoveRequest(ItemTransactionByQueryMoveRequest request);
        void QueueItemDisposalRequest(ItemTransactionByQueryDisposalRequest request);
        void QueueItemTransferRequest(ItemTransactionByQueryTransferRequest itemTransactionByQueryTransferRequest);
    }
}
