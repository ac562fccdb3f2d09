/*
 * Adds a date range for the previous week in the client's time zone. It converts the client date
 * to local time and takes the start of that local day. It then asks the injected helper for both
 * bounds of last week and keeps the end bound exclusive.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class LastWeek : CustomEsQueryTypeBase
{
    private readonly IDateTimeHelper _dateTimeHelper;

    public LastWeek(IDateTimeHelper dateTimeHelper)
    {
        _dateTimeHelper = dateTimeHelper;
    }

    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        var clientDate = DateTimeOffset.Parse(model.ClientDate);
        var localDate = _dateTimeHelper.ConvertUTCToLocalDateTime(clientDate.DateTime, model.ClientTz, model.TimezoneOffset);
        // Both bounds are derived from the same start-of-day value, so time of day in ClientDate
        // does not move the range.
        var startOfLocalDay = _dateTimeHelper.StartOfDay(localDate);
        var startOfDateRange = _dateTimeHelper.FirstDayOfLastWeekUtc(startOfLocalDay);
        var endOfDateRange = _dateTimeHelper.LastDayOfLastWeekUtc(startOfLocalDay);

        // LessThan excludes the value returned by LastDayOfLastWeekUtc itself. Whatever that
        // method returns is the first instant left out.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = startOfDateRange,
            LessThan = endOfDateRange
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
