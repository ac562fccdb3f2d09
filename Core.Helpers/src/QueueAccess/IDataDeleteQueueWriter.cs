/*
 * Declares one void method that queues a DataDeleteRequest for processing.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IDataDeleteQueueWriter
    {
        void QueueDataDeleteRequest(DataDeleteRequest request);
    }
}
