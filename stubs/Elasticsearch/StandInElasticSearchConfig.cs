// Stand-in settings: the IElasticSearchConfig that the host would read from its configuration,
// pointing the project's Elasticsearch clients at a running ElasticsearchStandIn.
using Core.Db.ElasticSearch;

namespace Stubs.Elasticsearch;

/// <summary>
/// Settings that point the project's Elasticsearch clients at a running ElasticsearchStandIn.
/// </summary>
public class StandInElasticSearchConfig : IElasticSearchConfig
{
    public StandInElasticSearchConfig(string uri) => ElasticSearchUri = new[] { uri };

    public bool UseElasticSearch { get; init; } = true;
    public string[] ElasticSearchUri { get; }
    public string ItemsIndex => "items";
    public string CasesIndex => "cases";
    public string PeopleIndex => "people";
    public string NotesIndex => "notes";

    /// <summary>
    /// The people index as operations create it before any helper is used: AliasSoundexV2 is a text
    /// field analysed with tp_soundex.
    /// </summary>
    public const string PeopleIndexBody = """
        {
          "settings": { "analysis": { "analyzer": { "tp_soundex": { "type": "custom", "tokenizer": "standard" } } } },
          "mappings": { "properties": { "AliasSoundexV2": { "type": "text", "analyzer": "tp_soundex" } } }
        }
        """;
}
