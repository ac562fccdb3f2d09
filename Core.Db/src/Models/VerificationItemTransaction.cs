/*
 * Item transaction kinds, CheckIn at 0 through Undispose at 4.
 */
namespace Core.Db.Models;

public enum VerificationItemTransaction
{
    CheckIn = 0,
    CheckOut = 1,
    Transfer = 2,
    Disposal = 3,
    Undispose = 4
}
