namespace Core.Helpers.Formatting
{
    /// <summary>
    /// Formats dates for display.
    /// </summary>
    public interface IDateFormattingHelper
    {
        string FormatDateTime(DateTime dateTime);
    }
}
