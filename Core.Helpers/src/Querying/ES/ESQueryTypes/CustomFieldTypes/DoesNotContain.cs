/*
 * Adds a phrase-prefix query on the raw input for one custom field, but routes it through the NAnd
 * call rather than the And call.
 */
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class DoesNotContain : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // The query is built exactly as in StartsWith. Only the final call differs:
        // AddNestedFormNAndQuery here, AddNestedFormAndQuery there.
        var phrasePrefixQuery = new MatchPhrasePrefixQuery
        {
            Field = formFieldNameES,
            Query = searchField.Model
        };

        AddNestedFormNAndQuery(phrasePrefixQuery);
    }
}
