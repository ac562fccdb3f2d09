/*
 * Adds a date range covering the whole calendar month before the client's current local month. It
 * converts the client date to local time and takes the first day of that month. It then steps back
 * one month to get a range that includes its start and excludes its end.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class LastMonth : CustomEsQueryTypeBase
{
    private readonly IDateTimeHelper _dateTimeHelper;

    public LastMonth(IDateTimeHelper dateTimeHelper)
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
        // The month is taken from the local clock time. Near midnight at a month's end, this can
        // differ from the month of the UTC date.
        var firstDayOfThisMonth = _dateTimeHelper.FirstDayOfMonth(localDate.DateTime);
        // AddMonths(-1) on a first day always lands on the first day of the previous month. From
        // January it rolls back to December of the prior year.
        var firstDayOfLastMonth = firstDayOfThisMonth.AddMonths(-1);

        // For a local date in mid-March, the range runs from the first of February inclusive to
        // the first of March exclusive.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = firstDayOfLastMonth,
            LessThan = firstDayOfThisMonth
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
