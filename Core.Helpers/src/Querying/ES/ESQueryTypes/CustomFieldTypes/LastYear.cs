/*
 * Adds a date range covering the whole calendar year before the client's current local year. It
 * uses the first day of the local year as the exclusive end and the same day one year earlier as
 * the inclusive start.
 */
using System;
using System.Collections.Generic;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Nest;

namespace Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;

public class LastYear : CustomEsQueryTypeBase
{
    private readonly IDateTimeHelper _dateTimeHelper;

    public LastYear(IDateTimeHelper dateTimeHelper)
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
        // The year is read from the local date. A client just past midnight on New Year's Day
        // locally still gets the new year, even if the UTC date is in the old one.
        var firstDateOfYear = _dateTimeHelper.FirstDayOfYear(localDate);
        var firstDateOfLastYear = firstDateOfYear.AddYears(-1);

        // For any local date in year Y, the range runs from the first of January of Y−1 inclusive
        // to the first of January of Y exclusive.
        var dateRangeQuery = new DateRangeQuery
        {
            Field = formFieldNameES,
            GreaterThanOrEqualTo = firstDateOfLastYear,
            LessThan = firstDateOfYear
        };

        AddNestedFormAndQuery(dateRangeQuery);
    }
}
