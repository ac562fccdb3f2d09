/*
 * Adds an inclusive lower bound on one numeric custom field, taken from the input parsed as a
 * number.
 */
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class GreaterThanOrEqualTo : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // Model "10" matches both 10 and 10.5. A null or whitespace Model passes the empty check
        // and yields a null bound through GetNumberOrNull.
        var greaterThanOrEqualToQuery = new NumericRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = GetNumberOrNull(searchField.Model)
        };

        AddNestedFormAndQuery(greaterThanOrEqualToQuery);
    }
}
