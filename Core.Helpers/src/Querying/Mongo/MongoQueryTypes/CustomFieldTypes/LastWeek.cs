/*
 * Gives the user's previous week, with both ends computed by the date helper from the start of the
 * user's local day; the base keeps the start inclusive and the end exclusive.
 */
using System;
using Core.Helpers.General;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// The user's last week.
    /// </summary>
    public class LastWeek : ClientDateRangeBase
    {
        public LastWeek(IDateTimeHelper dateTimeHelper) : base(dateTimeHelper)
        {
        }

        protected override (DateTime Start, DateTime End) Range(DateTimeOffset clientDate, DateTimeOffset localDate)
        {
            var startOfDay = _dateTimeHelper.StartOfDay(localDate);
            return (_dateTimeHelper.FirstDayOfLastWeekUtc(startOfDay), _dateTimeHelper.LastDayOfLastWeekUtc(startOfDay));
        }
    }
}
