namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// An email notification built for a task.
/// </summary>
public class EmailMessage
{
}
