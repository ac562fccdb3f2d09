/*
 * Gives the user's previous calendar year, from the first day of last year up to the first day of
 * this year, taken from the local date.
 */
using System;
using Core.Helpers.General;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The user's last calendar year.
    /// </summary>
    public class LastYear : ClientDateRangeBase
    {
        public LastYear(IDateTimeHelper dateTimeHelper) : base(dateTimeHelper)
        {
        }

        protected override (DateTime Start, DateTime End) Range(DateTimeOffset clientDate, DateTimeOffset localDate)
        {
            var firstDayOfYear = _dateTimeHelper.FirstDayOfYear(localDate);
            // A local date in year N gives 1 January of N-1, inclusive, up to 1 January of N,
            // exclusive.
            return (firstDayOfYear.AddYears(-1), firstDayOfYear);
        }
    }
}
