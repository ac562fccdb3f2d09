namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A version 2 search request: static fields joined by and/or groups, the selected offices and
/// scroll paging.
/// </summary>
public class SearchViewModelV2 : SearchViewModelBase
{
    public List<StaticFieldV2> StaticFields { get; set; }
    public List<long> OfficeIds { get; set; }
    public bool UseScroll { get; set; }
    public string ScrollTimeOut { get; set; }
    public string ScrollId { get; set; }
}
