/// <summary>
/// Value sets for what a delete covers and how it ended.
/// </summary>
public enum DeleteType
{
    Organization = 1,
    OfficeOnly = 2,
    ItemsOnly = 3,
    CaseOnly = 4,
}

public enum DeleteStatus
{
    InProgress = 1,
    DoneSuccess = 2,
    DoneFailed = 3,
}
