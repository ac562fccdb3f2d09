using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes
{
    /// <summary>
    /// Turns one static field criterion of a version 2 search into clauses of its group's container,
    /// joined by andOr.
    /// </summary>
    public abstract class StaticESQueryTypeBase : ESQueryTypesBaseV2
    {
        public abstract void CreateQuery(ElasticQueryContainer queryContainer, StaticFieldV2 searchField, SearchViewModelV2 model, object fieldValue, bool isStringProperty, SearchV2AndOrEnum andOr);
    }
}
