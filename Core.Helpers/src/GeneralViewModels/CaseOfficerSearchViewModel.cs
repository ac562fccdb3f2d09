namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// The case officers chosen in the CaseOfficers static field.
/// </summary>
public class CaseOfficerSearchViewModel
{
    public List<CaseOfficerSearchItem> Items { get; set; }
}

/// <summary>
/// One chosen case officer: its kind (Type) and id, joined as "Type-Id".
/// </summary>
public class CaseOfficerSearchItem
{
    public string Type { get; set; }
    public long Id { get; set; }
}
