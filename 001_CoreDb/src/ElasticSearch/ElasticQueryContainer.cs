using Nest;
using System.Collections.Generic;

namespace Core.Db.ElasticSearch;

public class ElasticQueryContainer
{
    public List<QueryContainer> orQuery { get; set; }

    public List<QueryContainer> andQuery { get; set; }

    public List<QueryContainer> notQuery { get; set; }

    /// <summary>
    /// All three lists start empty so callers can add clauses without null checks.
    /// </summary>
    public ElasticQueryContainer()
    {
        orQuery = new List<QueryContainer>();
        andQuery = new List<QueryContainer>();
        notQuery = new List<QueryContainer>();
    }
}
