/*
 * Checks whether supervisor or third-tier approval applies to a task and submits tasks to a
 * supervisor or an auth reviewer. The supervisor check accepts either a task id or a collection of
 * attachments, and the reviewer submission takes an isSupervisorRequired flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db.Models;

namespace Core.Helpers.Tasks
{
    public interface IDispoAuthHelper
    {
        Task<bool> IsSupervisorRequired(long taskId, long orgId);
        Task<bool> IsSupervisorRequired(ICollection<TaskAttachment> taskAttachments, long orgId);
        Task<bool> IsThirdTierApprovalRequired(long taskId, long orgId);
        Task<string> SubmitTaskToSupervisor(long taskId, long orgId, long officeId, long userId);
        Task<string> SubmitTaskToAuthReviewer(long taskId, long orgId, long officeId, bool isSupervisorRequired);
    }
}
