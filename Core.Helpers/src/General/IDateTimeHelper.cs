namespace Core.Helpers.General;

/// <summary>
/// Time zone conversion and the start of days, weeks, months and years.
/// </summary>
public interface IDateTimeHelper
{
    DateTimeOffset ConvertUTCToLocalDateTime(DateTime source, string iANAZone, long timeZoneOffset);
    TimeZoneInfo ConvertClientTimeZone(string clientTimeZone);
    DateTimeOffset StartOfDay(DateTimeOffset date);
    DateTime FirstDayOfWeekUtc(DateTimeOffset date);
    DateTime FirstDayOfLastWeekUtc(DateTimeOffset date);
    DateTime LastDayOfLastWeekUtc(DateTimeOffset date);
    DateTime FirstDayOfMonth(DateTimeOffset date);
    DateTime FirstDayOfYear(DateTimeOffset date);
}
