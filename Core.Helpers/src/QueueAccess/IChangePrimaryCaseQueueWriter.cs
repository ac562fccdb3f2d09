/*
 * Declares one void method that queues a ChangePrimaryCaseRequest for processing.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IChangePrimaryCaseQueueWriter
    {
        void QueueChangePrimaryCaseRequest(ChangePrimaryCaseRequest request);
    }
}
