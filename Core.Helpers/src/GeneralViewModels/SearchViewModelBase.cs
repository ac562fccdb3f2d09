namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Paging and ordering shared by every search request.
/// </summary>
public class SearchViewModelBase
{
    public string OrderBy { get; set; }
    public bool OrderByAsc { get; set; }
    public string ThenOrderBy { get; set; }
    public bool? ThenOrderByAsc { get; set; }
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
}
