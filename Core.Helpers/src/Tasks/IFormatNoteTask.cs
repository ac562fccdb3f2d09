/*
 * Builds note text from input text and an optional template that defaults to empty.
 */
namespace Core.Helpers.Tasks
{
    public interface IFormatNoteTask
    {
        string GetNoteText(string text, string template = "");
    }
}
