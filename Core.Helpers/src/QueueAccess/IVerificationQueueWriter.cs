/*
 * Declares one void method that queues a VerificationRequest for processing.
 */
namespace Core.Helpers.QueueAccess
{
    public interface IVerificationQueueWriter
    {
        void QueueVerificationRequest(VerificationRequest verificationRequest);
    }
}
