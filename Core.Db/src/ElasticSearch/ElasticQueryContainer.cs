using Nest;
using System.Collections.Generic;

namespace Core.Db.ElasticSearch;

public class ElasticQueryContainer
{
    public List<QueryContainer> orQuery { get; set; }

    public List<QueryContainer> andQuery { get; set; }

    public List<QueryContainer> notQuery { get; set; }

    /// <summary>
    /// Clauses each of which becomes its own "must not" alternative among the should clauses.
    /// </summary>
    public List<QueryContainer> notOrQuery { get; set; }

    /// <summary>
    /// All four lists start empty so callers can add clauses without null checks.
    /// </summary>
    public ElasticQueryContainer()
    {
        orQuery = new List<QueryContainer>();
        andQuery = new List<QueryContainer>();
        notQuery = new List<QueryContainer>();
        notOrQuery = new List<QueryContainer>();
    }
}
