/*
 * Saved search format version, 1 or 2; zero is undefined.
 */
namespace Core.Db.Models;

public enum SavedSearchVersionEnum
{
    One = 1,
    Two = 2
}
