/*
 * Gathers shared task queries and updates: generating and reading task numbers, reading custom
 * field values, counting and paging tasks attached to an entity, checking restrictions and dispo
 * auth state, and updating tasks after two people are merged. The methods that return IQueryable
 * take the caller's TrackerContext, and their results can be filtered further before execution.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Tasks
{
    public interface ITasksHelper
    {
        string GenerateTaskNumber(long taskCreatorId, long officeId, long orgId);

        /// <summary>
        /// The first GetCustomFieldValues overload reads one custom field from a single task.
        /// </summary>
        Task<List<string>> GetCustomFieldValues(Tsk task, string customFieldName);

        /// <summary>
        /// Turns a list of custom field values into a list of names for the same field within an
        /// organization.
        /// </summary>
        Task<List<string>> GetCustomFieldValuesNames(List<string> customFieldValues, string customFieldName, long orgId);

        /// <summary>
        /// This overload reads the field across many entity ids of one attachment type instead of
        /// from a single task.
        /// </summary>
        Task<List<string>> GetCustomFieldValues(List<long> entityIds, TaskAttachmentType entityType, string customFieldName, long orgId);

        Task<int> GetEntityTasksCount(long attachmentId, TaskAttachmentType attachmentType, long orgId);
        /// <summary>
        /// The longer overload adds a nullable closed state, a search string, and nullable task
        /// type and subtype ids.
        /// </summary>
        Task<int> GetEntityTasksCount(long entityId, TaskAttachmentType entityType, bool? isClosed, string search, long? taskTypeId, long? taskSubTypeId, long orgId);

        /// <summary>
        /// Returns an IQueryable over the attachments of a case's items, with a nullable closed
        /// state and a search string.
        /// </summary>
        IQueryable<TaskAttachment> GetCaseItemsTasksAttachments(TrackerContext db, long caseId, bool? isClosed, string search, long orgId);

        IQueryable<TaskAttachment> GetEntityTasksAttachments(TrackerContext db, long entityId, TaskAttachmentType entityType, bool? isClosed, string search, long orgId, long? taskTypeId, long? taskSubTypeId);

        Task<long> CountCaseItemsTasks(long caseId, long orgId);

        /// <summary>
        /// Builds the TaskPaginationInfo that both GetEntityTasksPage overloads take, from an int
        /// count and the list request.
        /// </summary>
        TaskPaginationInfo GetPaginationDetails(int tasksCount, TasksListRequest request);

        /// <summary>
        /// This overload pages a query the caller has already ordered.
        /// </summary>
        Task<List<Tsk>> GetEntityTasksPage(IOrderedQueryable<Tsk> tasksQuery, TaskPaginationInfo pagination);

        /// <summary>
        /// This overload starts from an attachment id and type instead of a query, and also takes
        /// the user id and an admin access flag.
        /// </summary>
        Task<List<Tsk>> GetEntityTasksPage(long attachmentId, TaskAttachmentType attachmentType, TaskPaginationInfo paginationInfo, long orgId, long userId, bool hasAdminAccess);

        Task<bool> AnyAttachmentsRestricted(ICollection<TaskAttachment> taskAttachments, long userId, long orgId);

        /// <summary>
        /// Takes the destination person id before the source person id.
        /// </summary>
        Task UpdateTasksForMergedPeople(long destinationPersonId, long sourcePersonId);

        Task<string> GetTaskNumber(long taskId, long orgId);

        /// <summary>
        /// Sorts by type in either direction; the language template id is part of the input.
        /// </summary>
        IQueryable<Tsk> SortTasksByType(IQueryable<Tsk> tasks, bool asc, long languageTemplateId);

        Task<bool> UpdateTaskStatus(long taskId, long orgId);

        Task<List<string>> GetTaskOfficersEmails(int taskId);

        Task<bool> UseDispoAuthAction(long taskTypeId, long orgId);

        /// <summary>
        /// Returns the task and a string together as a value tuple; it works on the caller's
        /// TrackerContext.
        /// </summary>
        Task<(Tsk, string)> GetAndVerifyDispoAuthTask(TrackerContext db, long taskId, long orgId);

        Task<bool> AllItemsActionsSet(long taskId);
    }
}
