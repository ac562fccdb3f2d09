/*
 * Queues an export identified only by a long job id, with no payload object.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IExportQueueWriter
    {
	    void QueueExportRequest(long jobId);
    }
}
