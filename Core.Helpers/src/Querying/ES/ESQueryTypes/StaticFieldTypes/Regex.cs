using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

/// <summary>
/// Matches the (lower-cased) value anywhere in the field, as a wildcard "*value*".
/// </summary>
public class Regex : IStaticEsQueryTypeBase
{
    public void CreateQuery(ElasticQueryContainer queryContainer, StaticField searchField, SearchViewModel model, object fieldValue, bool isStringProperty)
    {
        queryContainer.andQuery.Add(new WildcardQuery { Field = searchField.FieldName, Value = $"*{fieldValue}*" });
    }
}
