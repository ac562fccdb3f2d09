/*
 * Adds an open-ended lower date bound on one field. It counts Model days back from the reference
 * date held in ToModel.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class NewerThanX : CustomEsQueryTypeBase
{
    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // The reference date comes from ToModel, whereas BetweenXAndY reads CustomDate.
        // DateTime.Parse throws if ToModel is null or unreadable.
        DateTime currentDate = DateTime.Parse(searchField.ToModel);

        // With ToModel at midnight on day D and Model 30, dates from D−30 at midnight onward
        // match, with no upper bound.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = (currentDate - TimeSpan.FromDays(Convert.ToInt32(searchField.Model)))
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
