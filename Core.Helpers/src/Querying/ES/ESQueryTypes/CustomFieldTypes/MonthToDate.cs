using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

/// <summary>
/// Matches dates from the first day of the user's local month up to the user's local date and time.
/// </summary>
public class MonthToDate : CustomEsQueryTypeBase
{
    private readonly IDateTimeHelper _dateTimeHelper;

    public MonthToDate(IDateTimeHelper dateTimeHelper)
    {
        _dateTimeHelper = dateTimeHelper;
    }

    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        // An empty Model adds no query.
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        var clientDate = DateTimeOffset.Parse(model.ClientDate);
        var localDate = _dateTimeHelper.ConvertUTCToLocalDateTime(clientDate.DateTime, model.ClientTz, model.TimezoneOffset);
        // Both the lower and the upper bound are taken from the local date.
        var firstDayOfMonth = _dateTimeHelper.FirstDayOfMonth(localDate.DateTime);

        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = firstDayOfMonth,
            LessThan = localDate.DateTime
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
