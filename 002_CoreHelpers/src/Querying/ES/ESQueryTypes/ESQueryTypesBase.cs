using Core.Db.ElasticSearch;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes;

/// <summary>
/// Helpers that add clauses to the nested form query lists of a version 1 search. SetFormQueries
/// and SetQueryContainer must be called before the Add methods.
/// </summary>
public abstract class ESQueryTypesBase
{
    private ElasticQueryContainer _queryContainer;
    private List<QueryContainer> _nestedFormsQueries = new List<QueryContainer>();
    private List<QueryContainer> _nestedFormNotQueries = new List<QueryContainer>();

    protected void SetQueryContainer(ElasticQueryContainer queryContainer)
    {
        _queryContainer = queryContainer;
    }

    /// <summary>
    /// Later additions go into the caller's lists.
    /// </summary>
    protected void SetFormQueries(List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries)
    {
        _nestedFormsQueries = nestedFormsQueries;
        _nestedFormNotQueries = nestedFormNotQueries;
    }

    protected void AddNestedFormAndQuery(QueryBase query)
    {
        _nestedFormsQueries.Add(query);
    }

    protected void AddNestedFormNAndQuery(QueryBase query)
    {
        _nestedFormNotQueries.Add(query);
    }
}
