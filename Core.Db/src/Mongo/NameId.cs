/*
 * Pairs a long Id with a Name as a plain settable holder.
 */
namespace Core.Db.Mongo
{
    public class NameId
    {
        public long Id { get; set; }
        public string Name { get; set; }
    }
}
