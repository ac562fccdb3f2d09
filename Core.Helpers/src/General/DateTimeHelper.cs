/*
 * Converts and rounds date-times between UTC, client time zones and the server's local zone, using
 * NodaTime's tz database for IANA ids and a minute offset as fallback. Week boundaries follow the
 * current thread culture's first weekday. Methods ending in ToUniversalTime treat their
 * unspecified-kind values as server-local time.
 */
using NodaTime;
using System.Runtime.InteropServices;
using TimeZoneConverter;

namespace Core.Helpers.General;

public class DateTimeHelper : IDateTimeHelper
{
    public DateTimeOffset ConvertUTCToLocalDateTime(DateTime source, string iANAZone, long timeZoneOffset)
    {
        DateTimeOffset result;
        DateTime low = new(1901, 1, 1);
        // Early values are clamped to the floor in low before an Instant is built from ticks since
        // the Unix epoch.
        source = source < low ? low : source;
        try
        {
            Instant instant = Instant.FromUnixTimeTicks(source.Ticks - new DateTime(1970, 1, 1).Ticks);
            DateTimeZone dtz = DateTimeZoneProviders.Tzdb[iANAZone];
            ZonedDateTime zdt = instant.InZone(dtz);
            result = zdt.ToDateTimeUnspecified();
        }
        catch
        {
            // An unknown or null zone id makes the Tzdb lookup throw, so the caller's minute
            // offset is added instead; converting the unspecified result to DateTimeOffset gives
            // it the server's local offset.
            result = source.AddMinutes(timeZoneOffset);
        }

        return result;
    }

    public DateTime? ConvertToTimeZoneDateTime(DateTime source, string iANAZone, long timeZoneOffset)
    {
        DateTime? result;
        DateTime low = new(1901, 1, 1);
        source = source < low ? low : source;
        if (string.IsNullOrWhiteSpace(iANAZone))
        {
            result = source.AddMinutes(-timeZoneOffset);
        }
        else
        {
            try
            {
                Instant instant = Instant.FromUnixTimeTicks(source.Ticks - new DateTime(1970, 1, 1).Ticks);
                DateTimeZone dtz = DateTimeZoneProviders.Tzdb[iANAZone];
                ZonedDateTime zdt = instant.InZone(dtz);
                TimeSpan offset = zdt.Offset.ToTimeSpan();
                result = zdt.ToDateTimeUnspecified();
                // Trace: 12:00 UTC in a +02:00 zone reads 14:00 locally, and subtracting the
                // offset twice gives 10:00, to which the server's local offset is then added
                // below.
                result = result?.Add(-offset).Add(-offset);
            }
            catch
            {
                result = null;
            }
        }

        // A failed lookup leaves null, which skips this step and is returned as is.
        if (result != null)
        {
            TimeSpan localoffset = TimeZoneInfo.Local.GetUtcOffset(result.Value);
            result = result.Value.Add(localoffset);
        }

        return result;
    }

    public DateTimeOffset StartOfDay(DateTimeOffset date) => date.Date;

    public DateTime FirstDayOfWeekUtc(DateTimeOffset date)
    {
        var result = FirstDayOfWeek(date);
        result = result.ToUniversalTime();

        return result;
    }

    public DateTime FirstDayOfWeek(DateTimeOffset date)
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        // Days back to the culture's first weekday, wrapped into 0..6: with Monday first, a Sunday
        // gives 0 - 1 = -1, then 6; the time of day is kept.
        var diff = date.DateTime.DayOfWeek - culture.DateTimeFormat.FirstDayOfWeek;
        if (diff < 0)
        {
            diff += 7;
        }
        return date.DateTime.AddDays(-diff);
    }

    public DateTime LastDayOfWeekUtc(DateTimeOffset date)
    {
        var first = FirstDayOfWeek(date);
        // One tick before the same time seven days later.
        var last = first.AddDays(7).AddTicks(-1);
        last = last.ToUniversalTime();

        return last;
    }

    public DateTime FirstDayOfLastWeekUtc(DateTimeOffset date)
    {
        var first = FirstDayOfWeek(date);
        first = first.AddDays(-7);
        first = first.ToUniversalTime();

        return first;
    }

    public DateTime LastDayOfLastWeekUtc(DateTimeOffset date)
    {
        var first = FirstDayOfWeek(date);
        var last = first.AddTicks(-1);
        last = last.ToUniversalTime();

        return last;
    }

    public DateTimeOffset ToStartOfDay(DateTimeOffset utcNow, string timezone, long timezoneOffset)
    {
        var localNow = ConvertUTCToLocalDateTime(utcNow.DateTime, timezone, timezoneOffset);
        var localStartOfDay = StartOfDay(localNow);
        // Time elapsed since local midnight: 14:30 locally yields 14h30m, which is then subtracted
        // from utcNow.
        var diff = localNow - localStartOfDay;
        return utcNow.Add(-diff);
    }

    public DateTime FirstDayOfMonth(DateTimeOffset date) => new DateTime(date.Year, date.Month, 1).ToUniversalTime();

    public DateTime FirstDayOfYear(DateTimeOffset date) => new DateTime(date.Year, 1, 1).ToUniversalTime();

    public string DateTimeStringToEndTimeOfDay(string value)
    {
        // Parsing follows the current culture; an unparseable string is returned unchanged,
        // otherwise the last second of that day is formatted.
        return DateTime.TryParse(value, out var dt)
            ? dt.Date.AddDays(1).AddTicks(-1).ToString("yyyy-MM-dd HH:mm:ss")
            : value;
    }

    public string DateTimeStringToStartTimeOfDay(string value)
    {
        return DateTime.TryParse(value, out var dt)
            ? dt.Date.ToString("yyyy-MM-dd HH:mm:ss")
            : value;
    }

    public TimeZoneInfo ConvertClientTimeZone(string clientTimeZone)
    {
        string? windowsTimezoneId;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Convert tzData IANA namespace to Windows namespace
            if (!TZConvert.TryIanaToWindows(clientTimeZone, out windowsTimezoneId))
            {
                // Unmapped ids fall back to UTC; off Windows the id is used as given, and
                // FindSystemTimeZoneById throws when no zone matches.
                windowsTimezoneId = "UTC";
            }
        }
        else
        {
            windowsTimezoneId = clientTimeZone;
        }

        return TimeZoneInfo.FindSystemTimeZoneById(windowsTimezoneId);
    }

    public DateTime GetUtcNow() => DateTime.UtcNow;
}
