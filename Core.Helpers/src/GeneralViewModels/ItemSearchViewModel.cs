namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// An item search whose matches a transaction by query applies to.
/// </summary>
public class ItemSearchViewModel : SearchViewModel
{
}
