/*
 * Adds an exact term query on one custom field. Date fields are matched by the parsed date, and
 * all other fields by the parsed number.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class Exactly : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // Convert.ToDateTime parses with the current culture and throws FormatException on
        // unreadable text.
        if (fieldType.Type == "date")
        {
            if (searchField.Model == string.Empty) return;

            var termQuery = new TermQuery
            {
                Field = formFieldNameES,
                Value = Convert.ToDateTime(searchField.Model)
            };

            AddNestedFormAndQuery(termQuery);
        }
        else
        {
            // A whitespace-only Model passes the empty check, and GetNumberOrNull then turns it
            // into a null Value.
            var termQuery = new TermQuery
            {
                Field = formFieldNameES,
                Value = GetNumberOrNull(searchField.Model)
            };

            AddNestedFormAndQuery(termQuery);
        }
    }
}
