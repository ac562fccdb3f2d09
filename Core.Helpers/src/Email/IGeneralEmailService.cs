/*
 * Declares the task emails: notices about a task with note and attachment context, plus notices to
 * a supervisor and to disposition authorization reviewers.
 */
using Core.Db.Models;

namespace Core.Helpers.Email
{
    /// <summary>
    /// Sends task notification emails.
    /// </summary>
    public interface IGeneralEmailService
    {
        Task SendTaskEmailNotifications(Tsk task, long userId, string noteContext, string attachmentsContext);
        /// <summary>
        /// The old and new values are EditedTaskBasicInfo, the shape that AutomapperProfile maps
        /// from a Tsk.
        /// </summary>
        Task SendTaskEmailFormattedNotifications(Tsk task, long userId, string noteContext, string attachmentsContext, EditedTaskBasicInfo oldValues, EditedTaskBasicInfo newValues);
        Task SendTaskNotificationToSupervisor(long taskId, string taskNumber, long orgId);
        Task SendTaskApprovedForDispoNotificationToAuthReviewers(string taskNumber, long orgId, List<string> reviewerEmails);
    }
}
