/*
 * Adds a phrase-prefix query on the raw input for one custom field, so text that begins with the
 * typed words matches.
 */
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class StartsWith : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // The last typed term is treated as a prefix. "quick br" matches "quick brown" and "quick
        // bread" but not "brown quick".
        var phrasePrefixQuery = new MatchPhrasePrefixQuery
        {
            Field = formFieldNameES,
            Query = searchField.Model
        };

        AddNestedFormAndQuery(phrasePrefixQuery);
    }
}
