/*
 * Adds a phrase-prefix clause to the and-group, so a record matches only when the field's text
 * begins with the value's words.
 */
using Core.Db.ElasticSearch;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;

/// <summary>
/// Phrase-prefix match on the (lower-cased) value.
/// </summary>
public class StartsWith : IStaticEsQueryTypeBase
{
    public void CreateQuery(ElasticQueryContainer queryContainer, StaticField searchField, SearchViewModel model, object fieldValue, bool isStringProperty)
    {
        queryContainer.andQuery.Add(new MatchPhrasePrefixQuery { Field = searchField.FieldName, Query = fieldValue.ToString() });
    }
}
