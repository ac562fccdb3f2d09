/*
 * Declares one void method that queues an ImportRequest for processing.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IImportQueueWriter
    {
        void QueueImportRequest(ImportRequest request);
    }
}
