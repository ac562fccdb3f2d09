namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Search, sort and paging values for the discrepancy report list.
/// </summary>
public class DiscrepencyReportPageRequest
{
    public string OrderBy { get; set; }
    public bool OrderByAsc { get; set; }
    public string SearchString { get; set; }
    public bool ShowHidden { get; set; }
    public int PageNumber { get; set; }
    public int ItemsPerPage { get; set; }
}
