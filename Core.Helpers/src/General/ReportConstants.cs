/*
 * Fixed status texts for reports and a maximum length for string fields.
 */
namespace Core.Helpers.General
{
    public class ReportConstants
    {
        public const string StatusInProgress = "In Progress";
        public const string StatusError = "Error";
        public const string StatusComplete = "Complete";
        public const long MaxStringFieldLength = 10000L;
    }
}
