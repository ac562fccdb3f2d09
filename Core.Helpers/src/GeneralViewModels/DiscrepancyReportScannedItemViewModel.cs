namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A barcode scanned during an audit, mapped to a DiscrepancyReportScannedItem.
/// </summary>
public class DiscrepancyReportScannedItemViewModel
{
    public long DiscrepancyReportSummaryId { get; set; }
    public string Barcode { get; set; }
    public long LocationId { get; set; }
    public string ScannedInLocationName { get; set; }
}
