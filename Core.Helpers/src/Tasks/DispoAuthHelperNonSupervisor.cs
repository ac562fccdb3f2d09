namespace Core.Helpers.Tasks;

/// <summary>
/// The part of DispoAuthHelper that marks a task's items pending approval when no supervisor step applies.
/// </summary>
public partial class DispoAuthHelper
{
    /// <summary>
    /// Without a supervisor step, submitting to the reviewers is what puts the task's items under
    /// review, so every attached item goes to Pending Approval. Returns null on success, or the
    /// item helper's error when some item is not found in orgId (then no item is changed).
    /// </summary>
    private async Task<string> SetDispoAuthStatusForNonSupervisorTasks(long taskId, long orgId)
    {
        var itemIds = await GetTaskItemIds(taskId);
        return await _itemHelper.SetPendingDispoAuthApproval(itemIds.ToList(), orgId);
    }
}
