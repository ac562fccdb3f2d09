namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// An id with a short display text.
/// </summary>
public class IdText
{
    public long Id { get; set; }
    public string Text { get; set; }
}
