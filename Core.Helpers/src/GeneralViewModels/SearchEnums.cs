namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Search criteria of form and static fields. Is and Equal are one value: the office selection is
/// read as Is by the Mongo builders and as Equal by the Elasticsearch ones. IsNot and
/// IsNotAndDoesNotShowInList follow FilterCriteriaType; StartsWith and Regex are the values of
/// SearchCriteria.
/// </summary>
public enum FormSearchTypes
{
    Equal = 0,
    Is = Equal,
    NotEqual = 1,
    IsNot = NotEqual,
    IsNotAndDoesNotShowInList = 2,
    StartsWith = 3,
    Regex = 4,
    Contains,
    DoesNotContain,
    GreaterThan,
    GreaterThanOrEqualTo,
    LessThan,
    LessThanOrEqualTo,
    Exactly,
    BetweenXAndY,
    NewerThanX,
    OlderThanX,
    CurrentWeek,
    LastWeek,
    LastMonth,
    LastYear,
    MonthToDate,
    SoundsLike
}

/// <summary>
/// Criteria of the office and organization selection fields; IS matches FormSearchTypes.Equal.
/// </summary>
public enum FilterCriteriaType
{
    IS,
    IS_NOT,
    IS_NOT_AND_DOES_NOT_SHOW_IN_LIST
}

/// <summary>
/// How a version 2 static field joins the next one.
/// </summary>
public enum SearchV2AndOrEnum
{
    And
}
