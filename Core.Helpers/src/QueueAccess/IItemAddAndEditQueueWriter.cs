/*
 * Queues item additions and item updates; updates can be sent one at a time or as a list through
 * separate methods.
 */
using Core.Helpers.ElasticSearch;
using System.Collections.Generic;

namespace Core.Helpers.QueueAccess
{
    public interface IItemAddAndEditQueueWriter
    {
        void QueueItemAddRequest(ItemAddPayload request);
        void QueueItemUpdateRequest(ItemUpdatePayload itemUpdatePayload);
        void QueueItemUpdateRequests(List<ItemUpdatePayload> itemUpdatePayload);
    }
}
