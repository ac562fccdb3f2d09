/*
 * Prepares note text by capping it at 950 characters and optionally placing it into a format
 * template.
 */
namespace Core.Helpers.Tasks
{
    public class FormatNoteTask : IFormatNoteTask
    {
        private const int maxNoteTextLength = 950;

        public string GetNoteText(string text, string template = "")
        {
            var truncText = text;
            if (truncText.Length > maxNoteTextLength)
            {
                // Keeps 947 characters plus "...", so the result is exactly 950; for example, 1000
                // characters become 947 + "...".
                truncText = truncText.Substring(0, maxNoteTextLength - 3) + "...";
            }

            string newText;

            if (!string.IsNullOrWhiteSpace(template))
            {
                newText = string.Format(template, truncText);
            }
            else
            {
                newText = truncText;
            }

            return newText;
        }
    }
}
