/*
 * Hour choices numbered 1 to 3, each value equal to its name.
 */
namespace Core.Db.Models;

public enum MediaHourValues
{
    One = 1,
    Two = 2,
    Three = 3
}
