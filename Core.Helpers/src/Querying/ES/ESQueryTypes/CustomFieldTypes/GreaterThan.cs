/*
 * Adds a strict lower bound on one numeric custom field, taken from the input parsed as a number.
 */
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class GreaterThan : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // The bound is exclusive, so Model "10" matches 10.5 but not 10. A null or whitespace
        // Model passes the empty check and leaves GreaterThan null.
        var greaterThanQuery = new NumericRangeQuery
        {
            Field = formFieldNameES,
            GreaterThan = GetNumberOrNull(searchField.Model)
        };

        AddNestedFormAndQuery(greaterThanQuery);
    }
}
