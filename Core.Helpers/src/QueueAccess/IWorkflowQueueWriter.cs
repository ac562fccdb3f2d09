/*
 * Declares one void method that queues a WorkflowRequest for processing.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IWorkflowQueueWriter
    {
        void QueueWorkflowRequest(WorkflowRequest request);
    }
}
