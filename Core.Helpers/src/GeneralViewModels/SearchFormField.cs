namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A custom form field criterion; SearchCriteria holds a FormSearchTypes value, Model and ToModel
/// the searched value or range, CustomDate the date that relative ranges count from.
/// </summary>
public class SearchFormField
{
    public long FormId { get; set; }
    public string Name { get; set; }
    public string Model { get; set; }
    public string ToModel { get; set; }
    public string CustomDate { get; set; }
    public bool SearchJustForm { get; set; }
    public int SearchCriteria { get; set; }
}
