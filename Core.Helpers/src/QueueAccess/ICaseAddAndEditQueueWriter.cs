/*
 * Queues case additions and case updates, each through its own void method and payload type.
 */
using Core.Helpers.ElasticSearch;
namespace Core.Helpers.QueueAccess
{
    public interface ICaseAddAndEditQueueWriter
    {
        void QueueCaseAddRequest(CaseAddPayload request);
        void QueueCaseUpdateRequest(CaseUpdatePayload itemUpdatePayload);
    }
}
