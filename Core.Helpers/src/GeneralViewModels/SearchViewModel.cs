namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A search request: selected offices, organizations and people, form and static field criteria,
/// the client's date and time zone, and scroll paging.
/// </summary>
public class SearchViewModel : SearchViewModelBase
{
    public List<long> Tags { get; set; }
    public bool IsSearchingInSublocations { get; set; }
    public List<long> OfficeIds { get; set; }
    public List<long> PeopleIds { get; set; }
    public List<string> CaseOfficerIds { get; set; }
    public List<long> CustodyOrgIds { get; set; }
    public List<long> FromOrgIds { get; set; }
    public IEnumerable<SearchFormField> DynamicFields { get; set; }
    public IEnumerable<StaticField> StaticFields { get; set; }
    public string ClientDate { get; set; }
    public string ClientTz { get; set; }
    public long TimezoneOffset { get; set; }
    public bool UseScroll { get; set; }
    public string ScrollTimeOut { get; set; }
    public string ScrollId { get; set; }
    public IEnumerable<SavedSearchEntity> SavedSearchEntities { get; set; }
}

/// <summary>
/// A saved search chosen as a nested filter; Model is the saved search id, 0 when none is chosen.
/// </summary>
public class SavedSearchEntity
{
    public long Model { get; set; }
}
