namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A typeahead suggestion: an id and its display text.
/// </summary>
public class TypeaheadResult<T>
{
    public T Id { get; set; }
    public string Text { get; set; }
}
