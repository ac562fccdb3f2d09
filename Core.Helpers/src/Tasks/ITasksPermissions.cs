/*
 * Holds permission checks for tasks. It filters typeahead task results, decides whether tasks can
 * be created, updated or mass-updated, tells whether a task is restricted or owned by a user, and
 * checks whether attachments allow a change. Most checks return bool, while
 * AttachmentsCanBeUpdated and AttachmentsCanBeCreated return a string.
 */
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Helpers.Tasks
{
    public interface ITasksPermissions
    {
        /// <summary>
        /// Takes a list of typeahead results and returns a list of the same type.
        /// </summary>
        Task<List<TypeaheadResult<long>>> RemoveRestrictedTypeaheadResults(List<TypeaheadResult<long>> typeaheadTasks, long userId, long organizationId);
        Task<bool> IsCLPEntity(TaskAttachment taskAttachment, long organizationId);
        /// <summary>
        /// CanUpdateTask and CanCreateTask are synchronous and take the same parameters.
        /// </summary>
        bool CanUpdateTask(ICollection<TaskAttachment> taskAttachments, bool hasAdminAccess, long userId, long organizationId);
        bool CanCreateTask(ICollection<TaskAttachment> taskAttachments, bool hasAdminAccess, long userId, long organizationId);
        /// <summary>
        /// Mass update is checked against an array of task ids without an admin flag.
        /// </summary>
        Task<bool> CanMassUpdateTasks(long userId, long organizationId, long[] taskIds);

        Task<bool> IsTaskRestricted(long taskToCheckId, long userId, long organizationId);

        /// <summary>
        /// IsUserOwnerTask has one overload for a single task id and one for an array of ids.
        /// </summary>
        Task<bool> IsUserOwnerTask(long taskId, long userId, long organizationId);

        Task<bool> IsUserOwnerTask(long[] taskIds, long userId, long organizationId);

        /// <summary>
        /// isCreate defaults to false; AttachmentsCanBeCreated below takes the same inputs without
        /// it.
        /// </summary>
        Task<string> AttachmentsCanBeUpdated(ICollection<TaskAttachment> attachments, long userId, long organizationId, bool hasAdminAccess, long languageTemplateId, bool isCreate = false);

        Task<string> AttachmentsCanBeCreated(ICollection<TaskAttachment> attachments, long userId, long organizationId, bool hasAdminAccess, long languageTemplateId);

        /// <summary>
        /// Decides from the attachments alone, with user and organization, whether a task is to be
        /// restricted.
        /// </summary>
        Task<bool> IsTaskToBeRestricted(ICollection<TaskAttachment> attachments,
            long userId,
            long organizationId);

        /// <summary>
        /// Maps a TaskAttachmentType to a PermissionsEntityType without any organization or user
        /// input.
        /// </summary>
        PermissionsEntityType TranslateTaskAttachmentTypeToPermissionsEntityType(TaskAttachmentType taskAttachmentType);

        Task<bool> IsTaskCreator(Tsk task, long userId);
    }
}
