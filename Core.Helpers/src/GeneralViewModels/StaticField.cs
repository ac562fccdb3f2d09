namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A criterion on a fixed field of the searched record; SearchCriteria holds a FormSearchTypes value.
/// </summary>
public class StaticField
{
    public string FieldName { get; set; }
    public object Model { get; set; }
    public int SearchCriteria { get; set; }
}
