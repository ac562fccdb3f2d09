using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

/// <summary>
/// Exact match: a phrase match for text properties, a term for numbers and booleans.
/// </summary>
public class Is : IStaticEsQueryTypeBase
{
    public void CreateQuery(ElasticQueryContainer queryContainer, StaticField searchField, SearchViewModel model, object fieldValue, bool isStringProperty)
    {
        queryContainer.andQuery.Add(Match(searchField.FieldName, fieldValue, isStringProperty));
    }

    internal static QueryContainer Match(string fieldName, object fieldValue, bool isStringProperty)
    {
        if (isStringProperty)
            return new MatchPhraseQuery { Field = fieldName, Query = fieldValue.ToString() };

        return new TermQuery { Field = fieldName, Value = fieldValue };
    }
}
