namespace Core.Helpers.GeneralViewModels;

/// <summary>
/// A request to approve or reject a disposal authorization note task.
/// </summary>
public class DispoAuthApprovalRequest
{
    public long TaskId { get; set; }
}
