using System;
using Core.Helpers.General;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// From the start of the user's month up to the user's local date and time.
    /// </summary>
    public class MonthToDate : ClientDateRangeBase
    {
        public MonthToDate(IDateTimeHelper dateTimeHelper) : base(dateTimeHelper)
        {
        }

        protected override (DateTime Start, DateTime End) Range(DateTimeOffset clientDate, DateTimeOffset localDate)
        {
            return (_dateTimeHelper.FirstDayOfMonth(localDate.DateTime), localDate.DateTime);
        }
    }
}
