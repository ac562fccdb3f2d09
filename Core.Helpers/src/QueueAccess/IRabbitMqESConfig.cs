/*
 * Exposes read-only RabbitMQ settings for a second set of channels. It has the same connection
 * fields as IRabbitMqConfig, and for each operation it pairs a queue name with a fail exchange
 * name.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IRabbitMqESConfig
    {
        string RabbitMqHostName { get; }
        string RabbitMqUsername { get; }
        string RabbitMqPassword { get; }
        int RabbitMqPort { get; }
        /// <summary>
        /// From here to the end, each queue property is followed by the fail exchange for the same
        /// operation; keep that pairing when adding an operation.
        /// </summary>
        string RabbitMqItemAddQueue { get; }
        string RabbitMqItemAddFailExchange { get; }
        string RabbitMqItemUpdateQueue { get; }
        string RabbitMqItemUpdateFailExchange { get; }
        string RabbitMqCaseAddQueue { get; }
        string RabbitMqCaseAddFailExchange { get; }
        string RabbitMqCaseUpdateQueue { get; }
        string RabbitMqCaseUpdateFailExchange { get; }
        string RabbitMqPersonUpdateQueue { get; }
        string RabbitMqPersonUpdatFailExchange { get; }
        string RabbitMqPersonAddQueue { get; }
        string RabbitMqPersonAddFailExchange { get; }
        string RabbitMqItemMassUpdateQueue { get; }
        string RabbitMqItemMassUpdateFailExchange { get; }
        string RabbitMqMassUpdateFormQueue { get; }
        string RabbitMqMassUpdateFormFailExchange { get; }
        string RabbitMqChangePrimaryCaseQueue { get; }
        string RabbitMqChangePrimaryCaseFailExchange { get; }
        string RabbitMqNoteAddQueue { get; }
        string RabbitMqNoteAddFailExchange { get; }
        string RabbitMqNoteUpdateQueue { get; }
        string RabbitMqNoteUpdateFailExchange { get; }
        /// <summary>
        /// These last five pairs name the same five operations as ITransactionByQueryQueueWriter:
        /// check-in, check-out, move, disposal and transfer.
        /// </summary>
        string RabbitMqCheckinByQueryQueue { get; }
        string RabbitMqCheckinByQueryFailExchange { get; }
        string RabbitMqCheckoutByQueryQueue { get; }
        string RabbitMqCheckoutByQueryFailExchange { get; }
        string RabbitMqMoveByQueryQueue { get; }
        string RabbitMqMoveByQueryFailExchange { get; }
        string RabbitMqDisposalByQueryQueue { get; }
        string RabbitMqDisposalByQueryFailExchange { get; }
        string RabbitMqTransferByQueryQueue { get; }
        string RabbitMqTransferByQueryFailExchange { get; }
    }
}
