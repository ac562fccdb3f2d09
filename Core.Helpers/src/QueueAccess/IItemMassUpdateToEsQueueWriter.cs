/*
 * Declares one void method that queues an ItemMassUpdateRequest for processing.
 */
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.QueueAccess
{
    public interface IItemMassUpdateToEsQueueWriter
    {
        void QueueMassUpdateRequest(ItemMassUpdateRequest request);
    }
}
