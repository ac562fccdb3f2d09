using System.Collections.Generic;

namespace Core.Db.ElasticSearch;

/// <summary>
/// The groups of a version 2 search: each container becomes one bool query, required (And) or
/// alternative (Or).
/// </summary>
public class ElasticQueryContainerHolder
{
    public List<ElasticQueryContainer> AndQueries { get; set; } = new List<ElasticQueryContainer>();
    public List<ElasticQueryContainer> OrQueries { get; set; } = new List<ElasticQueryContainer>();
}
