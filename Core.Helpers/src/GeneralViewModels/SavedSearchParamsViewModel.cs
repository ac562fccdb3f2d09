namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// The stored parameters of a saved search, turned back into a SearchViewModel when it is replayed.
/// </summary>
public class SavedSearchParamsViewModel
{
    public List<long> TagsToSearch { get; set; }
    public bool SearchSublocations { get; set; }
    public List<SearchFormField> Forms { get; set; }
    public List<StaticField> Fields { get; set; }
    public List<long> PeopleIds { get; set; }
}
