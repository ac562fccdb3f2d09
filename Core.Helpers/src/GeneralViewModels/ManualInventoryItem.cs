namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// An item expected in an audited location, with its barcodes and case.
/// </summary>
public class ManualInventoryItem
{
    public long Id { get; set; }
    public Guid Barcode { get; set; }
    public List<string> Barcodes { get; set; }
    public string Description { get; set; }
    public long? LocationId { get; set; }
    public long StatusId { get; set; }
    public long? CategoryId { get; set; }
    public long SequentialOrgId { get; set; }
    public string SequentialCaseId { get; set; }
    public long PrimaryCaseId { get; set; }
    public string PrimaryCaseNumber { get; set; }
}
