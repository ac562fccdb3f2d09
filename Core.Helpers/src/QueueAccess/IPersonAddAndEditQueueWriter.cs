/*
 * Queues person updates and person additions, each through its own void method and payload type.
 */
using Core.Helpers.ElasticSearch;

namespace Core.Helpers.QueueAccess
{
    public interface IPersonAddAndEditQueueWriter
    {
        void QueuePersonUpdateRequest(PersonUpdatePayload request);
        void QueuePersonAddRequest(PersonAddPayload request);
    }
}
