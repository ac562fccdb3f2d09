/*
 * Numbered differently from VerificationItemTransaction: Transfer is 3 here and 2 there.
 */
namespace Core.Db.Models;

public enum WorkflowItemTransaction
{
    CheckIn = 0,
    CheckOut = 1,
    Move = 2,
    Transfer = 3,
    Dispose = 4,
    Undispose = 5
}
