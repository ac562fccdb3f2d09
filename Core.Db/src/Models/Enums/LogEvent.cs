/*
 * Login and logout event codes; Unknown is 0, the default.
 */
namespace Core.Db.Models.Enums;

public enum LogEvent
{
    Unknown = 0,
    SuccessLogin = 1,
    FailedLoginEmail = 2,
    FailedLoginPassword = 3,
    FailedLogin = 4,
    Logout = 5
}
