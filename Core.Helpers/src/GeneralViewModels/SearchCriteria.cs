namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// StaticField.SearchCriteria values of the prefix and regular expression matches.
/// </summary>
public static class SearchCriteria
{
    public const int StartsWith = (int)FormSearchTypes.StartsWith;
    public const int Regex = (int)FormSearchTypes.Regex;
}
