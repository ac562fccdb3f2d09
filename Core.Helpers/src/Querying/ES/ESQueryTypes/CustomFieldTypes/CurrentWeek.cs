/*
 * Adds a date range for the current week as seen in the client's time zone. It turns the client's
 * date into local time, takes the start of that local day, and asks the injected helper for the
 * week's first day. The range runs from that first day up to, but not including, the start of the
 * local day.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class CurrentWeek : CustomEsQueryTypeBase
{
    private readonly IDateTimeHelper _dateTimeHelper;

    public CurrentWeek(IDateTimeHelper dateTimeHelper)
    {
        _dateTimeHelper = dateTimeHelper;
    }

    public override void CreateQuery(ElasticQueryContainer queryContainer, List<QueryContainer> nestedFormsQueries, List<QueryContainer> nestedFormNotQueries, SearchFormField searchField, SearchViewModel model, string formFieldNameES, CustomFormItem fieldType)
    {
        SetFormQueries(nestedFormsQueries, nestedFormNotQueries);
        if (searchField.Model == string.Empty) return;

        SetQueryContainer(queryContainer);

        // DateTimeOffset.DateTime drops the parsed offset. The conversion then relies on ClientTz
        // and TimezoneOffset instead.
        var clientDate = DateTimeOffset.Parse(model.ClientDate);
        var localDate = _dateTimeHelper.ConvertUTCToLocalDateTime(clientDate.DateTime, model.ClientTz, model.TimezoneOffset);
        var startOfLocalDay = _dateTimeHelper.StartOfDay(localDate);
        var startOfDateRange = _dateTimeHelper.FirstDayOfWeekUtc(startOfLocalDay);

        // LessThan is exclusive and uses the start of the local day. Documents dated earlier on
        // that same local day therefore fall outside the range.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = startOfDateRange,
            LessThan = startOfLocalDay.DateTime
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
