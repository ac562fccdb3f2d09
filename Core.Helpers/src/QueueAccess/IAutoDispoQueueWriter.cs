/*
 * Declares one void method that hands an AutoDispoRequest to a queue writer.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IAutoDispoQueueWriter
    {
        void QueueAutoDispoRequest(AutoDispoRequest request);
    }
}
