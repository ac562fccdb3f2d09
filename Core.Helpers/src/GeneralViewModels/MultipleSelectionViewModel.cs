namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// One entry of a multiple selection static field (offices, organizations).
/// </summary>
public class MultipleSelectionViewModel
{
    public long Id { get; set; }
    public bool Selected { get; set; }
}
