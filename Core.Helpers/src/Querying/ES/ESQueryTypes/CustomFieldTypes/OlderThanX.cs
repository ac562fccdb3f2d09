/*
 * Adds an open-ended upper date bound on one field. It counts Model days back from the reference
 * date in ToModel, after first moving that date one day forward.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class OlderThanX : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // DateTime.Parse throws on a null or unreadable ToModel. Convert.ToInt32 throws on
        // non-integer text such as "3.5".
        DateTime currentDate = DateTime.Parse(searchField.ToModel);
        int daysAgo = Convert.ToInt32(searchField.Model);

        // With ToModel at midnight on day D and Model 30, the bound is D+1−30 = D−29 at midnight,
        // inclusive, with no lower bound.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            LessThanOrEqualTo = currentDate.AddDays(1) - TimeSpan.FromDays(daysAgo)
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
