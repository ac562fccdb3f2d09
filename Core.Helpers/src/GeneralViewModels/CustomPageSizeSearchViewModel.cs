namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A search request that carries its own page size limit (0 = none).
/// </summary>
public class CustomPageSizeSearchViewModel : SearchViewModelBase
{
    public int MaxPageSize { get; set; }
}
