/*
 * Service health colours; None is 0, then Green through Red.
 */
namespace Core.Db.Models;

public enum SystemServiceStatus
{
    None = 0,
    Green = 1,
    Yellow = 2,
    Red = 3
}
