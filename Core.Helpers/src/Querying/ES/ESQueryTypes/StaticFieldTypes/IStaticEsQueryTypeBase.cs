using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

/// <summary>
/// Turns one static field criterion of a version 1 search into clauses of the query container.
/// </summary>
public interface IStaticEsQueryTypeBase
{
    void CreateQuery(ElasticQueryContainer queryContainer, StaticField searchField, SearchViewModel model, object fieldValue, bool isStringProperty);
}
