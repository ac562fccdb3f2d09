using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

/// <summary>
/// Turns one custom form field criterion into clauses of the form's nested query.
/// </summary>
public interface ICustomEsQueryTypeBase
{
    void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> formQueries, List<QueryContainer> formNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType);
}
