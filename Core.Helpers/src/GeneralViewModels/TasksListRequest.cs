namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// Filters and page number for a list of an entity's tasks; null filters are not applied.
/// </summary>
public class TasksListRequest
{
    public bool? IsClosed { get; set; }
    public string Search { get; set; }
    public long? TaskTypeId { get; set; }
    public long? TaskSubTypeId { get; set; }
    public int PageNumber { get; set; }
}
