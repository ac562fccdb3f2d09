/*
 * Queues a people merge identified only by a long job id, with no payload object.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IPeopleMergeQueueWriter
    {
        void QueuePeopleMergeRequest(long jobId);
    }
}
