namespace Core.Db.Reports
{
    /// <summary>
    /// Kind of change recorded in a person history document, as HistoryType is for items.
    /// </summary>
    public enum PersonHistoryType
    {
        Create = 1,
        Update = 2
    }
}
