/*
 * Carries one discrepancy row: the barcode and location where it was scanned, beside the location
 * the system records, with the item's case, category, description and tags for display.
 */
using Core.Db.Mongo;

namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A discrepancy report result with location and category names and the item's tags.
/// </summary>
public class DrErrorViewModel
{
    public long Id { get; set; }
    public string SequentialCaseId { get; set; }
    public long SequentialOrgId { get; set; }
    public long PrimaryCaseId { get; set; }
    public string PrimaryCaseNumber { get; set; }
    public long DiscrepancyReportSummaryId { get; set; }
    public string ScannedBarcode { get; set; }
    /// <summary>
    /// ItemId, both location ids and CategoryId are nullable, so a row can lack any of them.
    /// </summary>
    public long? ItemId { get; set; }
    public long? ScannedLocationId { get; set; }
    public string ScannedLocationName { get; set; }
    public long? SystemLocationId { get; set; }
    public string SystemLocationName { get; set; }
    public string Error { get; set; }
    public string Note { get; set; }
    public long? CategoryId { get; set; }
    public string CategoryName { get; set; }
    public string Description { get; set; }
    public List<TagViewModel> Tags { get; set; }
}
