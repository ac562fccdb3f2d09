using System;
using Core.Helpers.General;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// From the start of the user's current week up to the start of today.
    /// </summary>
    public class CurrentWeek : ClientDateRangeBase
    {
        public CurrentWeek(IDateTimeHelper dateTimeHelper) : base(dateTimeHelper)
        {
        }

        protected override (DateTime Start, DateTime End) Range(DateTimeOffset clientDate, DateTimeOffset localDate)
        {
            var startOfDay = _dateTimeHelper.StartOfDay(localDate);
            return (_dateTimeHelper.FirstDayOfWeekUtc(startOfDay), startOfDay.DateTime);
        }
    }
}
