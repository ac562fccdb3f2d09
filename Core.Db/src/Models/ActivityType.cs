/*
 * Kinds of activity, from Create through Media, numbered 1 to 9.
 */
namespace Core.Db.Models;

public enum ActivityType
{
    Create = 1,
    Read = 2,
    Update = 3,
    Delete = 4,
    Move = 5,
    Download = 6,
    MoveToFolder = 7,
    Email = 8,
    Media = 9
}
