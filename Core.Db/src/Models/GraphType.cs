/*
 * Graph kinds numbered 0 to 3; CheckedInAndDisposedItems is the default.
 */
namespace Core.Db.Models;

public enum GraphType
{
    CheckedInAndDisposedItems = 0,
    NewItems = 1,
    ItemsByCategory = 2,
    ItemsByStatus = 3
}
