namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Search criteria of form and static fields. Is and Equal are one value: the office selection is
/// read as Is by the Mongo builders and as Equal by the Elasticsearch ones.
/// </summary>
public enum FormSearchTypes
{
    Equal,
    Is = Equal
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
