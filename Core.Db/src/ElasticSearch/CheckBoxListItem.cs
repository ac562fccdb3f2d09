/*
 * Pairs a string name with a boolean value; it holds no logic.
 */
namespace Core.Db.ElasticSearch
{
    public class CheckBoxListItem
    {
        public string Name { get; set; }

        public bool Value { get; set; }
    }
}
