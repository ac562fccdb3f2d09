namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// The owners of a task's attached cases and items.
/// </summary>
public class TaskAttachmentsOwners
{
    public long TaskId { get; set; }
    public List<long> CaseOwnerIds { get; set; }
    public List<long> ItemOwnerIds { get; set; }
}
