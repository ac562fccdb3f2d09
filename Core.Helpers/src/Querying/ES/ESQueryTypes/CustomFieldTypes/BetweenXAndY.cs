/*
 * Builds a date range on one field around the date the client sends in CustomDate. Model sets how
 * many days back the start lies, and ToModel sets how many days are taken off the end. An empty
 * Model stops right after SetFormQueries, so SetQueryContainer runs and a query is added only when
 * a value is present.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class BetweenXAndY : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // DateTime.Parse throws on a null or unreadable CustomDate. Convert.ToInt32 throws
        // FormatException on text such as "2.5", and turns a null ToModel into 0.
        DateTime currentDate = DateTime.Parse(searchField.CustomDate);
        int daysAgo = Convert.ToInt32(searchField.Model);
        int daysAhead = Convert.ToInt32(searchField.ToModel);

        // With CustomDate at midnight on day D, Model 7 and ToModel 2, the range runs from D−7 to
        // D+1−2 = D−1, both at midnight and both inclusive.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = currentDate - TimeSpan.FromDays(daysAgo), // Start of the range
            LessThanOrEqualTo = (currentDate.AddDays(1) - TimeSpan.FromDays(daysAhead)) // End of the range
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
