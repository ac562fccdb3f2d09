/*
 * History entry kind: Create is 1, Update is 2.
 */
namespace Core.Db.Mongo
{
    public enum HistoryType
    {
        Create = 1,
        Update = 2
    }
}
