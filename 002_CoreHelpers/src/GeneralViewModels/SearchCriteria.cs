namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// StaticField.SearchCriteria values of the prefix and regular expression matches.
/// </summary>
public static class SearchCriteria
{
    public const int StartsWith = 3;
    public const int Regex = 4;
}
