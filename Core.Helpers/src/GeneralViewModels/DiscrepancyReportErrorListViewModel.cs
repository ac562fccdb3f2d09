namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A discrepancy report: summary, errors and the full paths of the scanned locations.
/// </summary>
public class DiscrepancyReportErrorListViewModel
{
    public DrSummaryViewModel Summary { get; set; }
    public List<DrErrorViewModel> Errors { get; set; }
    public List<string> LocationsScanned { get; set; }
}
