namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A case reduced to its display text.
/// </summary>
public class CaseListViewModel
{
    public string Text { get; set; }
}
