/*
 * Declares one void method that queues an ItemMassUpdateCustomFormRequest for processing.
 */
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.QueueAccess
{
    public interface IItemMassUpdateCustomFormsToEsQueueWriter
    {
        void QueueMassUpdateRequest(ItemMassUpdateCustomFormRequest request);
    }
}
