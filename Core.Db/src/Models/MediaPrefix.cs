/*
 * Time unit choices, minute, hour and day, numbered 1 to 3.
 */
namespace Core.Db.Models;

public enum MediaPrefix
{
    Minute = 1,
    Hour = 2,
    Day = 3
}
