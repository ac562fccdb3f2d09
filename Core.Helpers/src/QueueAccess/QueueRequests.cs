using Core.Db.Models;
using Core.Helpers.Transactions;

namespace Core.Helpers.QueueAccess
{
    /// <summary>
    /// Request put on the auto disposition queue.
    /// </summary>
    public class AutoDispoRequest
    {
    }

    /// <summary>
    /// Request put on the change primary case queue.
    /// </summary>
    public class ChangePrimaryCaseRequest
    {
    }

    /// <summary>
    /// Request put on the data delete queue.
    /// </summary>
    public class DataDeleteRequest
    {
    }

    /// <summary>
    /// Request put on the import queue.
    /// </summary>
    public class ImportRequest
    {
    }

    /// <summary>
    /// Request put on the verification queue.
    /// </summary>
    public class VerificationRequest
    {
    }

    /// <summary>
    /// Request put on the workflow queue.
    /// </summary>
    public class WorkflowRequest
    {
    }

    /// <summary>
    /// A check in by query, as queued for the transaction by query worker.
    /// </summary>
    public class ItemTransactionByQueryCheckinRequest : TransactionByQuery<CheckIn>
    {
    }

    /// <summary>
    /// A check out by query, as queued for the transaction by query worker.
    /// </summary>
    public class ItemTransactionByQueryCheckoutRequest : TransactionByQuery<CheckOut>
    {
    }

    /// <summary>
    /// A move by query, as queued for the transaction by query worker.
    /// </summary>
    public class ItemTransactionByQueryMoveRequest : TransactionByQuery<Move>
    {
    }

    /// <summary>
    /// A disposal by query, as queued for the transaction by query worker.
    /// </summary>
    public class ItemTransactionByQueryDisposalRequest : TransactionByQuery<Disposal>
    {
    }

    /// <summary>
    /// A transfer by query, as queued for the transaction by query worker.
    /// </summary>
    public class ItemTransactionByQueryTransferRequest : TransactionByQuery<Transfer>
    {
    }
}
