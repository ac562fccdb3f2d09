/*
 * Builds lists of EmailMessage objects for task notifications. It covers one task by notification
 * status, one task with old and new values for a formatted message, or many task ids at once. The
 * status defaults to Assigned and the source to User.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using Core.Db.Helpers;

namespace Core.Helpers.Tasks
{
    public interface ITaskEmailHelper
    {
        Task<List<EmailMessage>> GetTaskEmailNotifications(Tsk task, long userId, string generalBodyContent, string attachmentsBodyContent, 
            TskNotificationStatus notificationStatus = TskNotificationStatus.Assigned);

        /// <summary>
        /// This form compares old and new EditedTaskBasicInfo values, unlike the first form, which
        /// takes only a status.
        /// </summary>
        Task<List<EmailMessage>> GetTaskEmailFormattedNotifications(Tsk task, long userId, string generalBodyContent, string attachmentsBodyContent, 
            EditedTaskBasicInfo oldTaskValues, EditedTaskBasicInfo newTaskValues, TskSource notificationSource = TskSource.User);

        /// <summary>
        /// Body content comes in optional dictionaries from long to string, both null by default,
        /// and userGroupId defaults to 0.
        /// </summary>
        Task<List<EmailMessage>> GetTasksEmailNotifications(ICollection<long> taskIds, long userId, long orgId, 
            IDictionary<long, string> generalBodyContents = null, IDictionary<long, string> attachmentsBodyContents = null,
            TskNotificationStatus notificationStatus = TskNotificationStatus.Assigned, long userGroupId = 0);
    }
}
