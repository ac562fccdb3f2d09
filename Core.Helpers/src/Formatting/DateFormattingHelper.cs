using System.Globalization;

namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats dates for display in the project's default "medium" form (Jan 2, 2024, 3:04:05 PM).
    /// </summary>
    public class DateFormattingHelper : IDateFormattingHelper
    {
        public string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString("MMM d, yyyy, h:mm:ss tt", CultureInfo.GetCultureInfo("en-US"));
        }
    }
}
