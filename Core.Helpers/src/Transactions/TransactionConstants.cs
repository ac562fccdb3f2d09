/*
 * Defines status strings for checked-out and disposed states.
 */
namespace Core.Helpers.Transactions
{
    public class TransactionConstants
    {
        public const string CheckedOutStatus = "Checked Out";
        public const string DisposedStatus = "Disposed";
    }
}
