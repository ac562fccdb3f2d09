/*
 * Queues a report identified only by a long job id, with no payload object.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IReportQueueWriter
    {
        void QueueReportRequest(long jobId);
    }
}
