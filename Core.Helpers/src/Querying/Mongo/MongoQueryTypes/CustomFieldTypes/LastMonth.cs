/*
 * Gives the user's previous calendar month, from the first of last month up to the first of this
 * month, both taken from the local date.
 */
using System;
using Core.Helpers.General;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The user's last calendar month.
    /// </summary>
    public class LastMonth : ClientDateRangeBase
    {
        public LastMonth(IDateTimeHelper dateTimeHelper) : base(dateTimeHelper)
        {
        }

        protected override (DateTime Start, DateTime End) Range(DateTimeOffset clientDate, DateTimeOffset localDate)
        {
            var firstDayOfMonth = _dateTimeHelper.FirstDayOfMonth(localDate.DateTime);
            // A local date of the 15th of month M gives the 1st of M-1, inclusive, up to the 1st
            // of M, exclusive.
            return (firstDayOfMonth.AddMonths(-1), firstDayOfMonth);
        }
    }
}
