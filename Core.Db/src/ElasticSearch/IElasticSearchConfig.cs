/*
 * Read-only search settings: an on/off switch, node URIs as an array, and one index name per
 * entity kind.
 */
namespace Core.Db.ElasticSearch
{
    public interface IElasticSearchConfig
    {
        bool UseElasticSearch { get; }

        string[] ElasticSearchUri { get; }

        string ItemsIndex { get; }

        string CasesIndex { get; }

        string PeopleIndex { get; }

        string NotesIndex { get; }
    }
}
