using Core.Db.Mongo;

namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// The items found for a scanned barcode, with the outcome and any message.
/// </summary>
public class ItemsScannedValueResult
{
    public List<ItemViewModelList> Items { get; set; }
    public bool Success { get; set; }
    public bool Foundemptybarcodeerrormessage { get; set; }
    public string SuccessResultMessage { get; set; }
    public string Barcode { get; set; }
    public string ErrorMessage { get; set; }
    public long TotalRecords { get; set; }
}
