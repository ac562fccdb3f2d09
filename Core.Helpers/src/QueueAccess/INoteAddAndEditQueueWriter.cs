/*
 * Queues note additions and note updates. Each can be sent as a single payload or as a list of
 * payloads, and every method is void.
 */
using Core.Helpers.ElasticSearch;
using System.Collections.Generic;

namespace Core.Helpers.QueueAccess
{
    public interface INoteAddAndEditQueueWriter
    {
        void QueueNoteAddRequest(NoteAddPayload request);
        void QueueNoteAddRequests(List<NoteAddPayload> requests);
        void QueueNoteUpdateRequest(NoteUpdatePayload itemUpdatePayload);
        void QueueNoteUpdateRequests(List<NoteUpdatePayload> itemUpdatePayload);
    }
}
