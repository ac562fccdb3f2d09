/*
 * Decides whether a user may see, create or change tasks that are tied to restricted cases or
 * items. Task-level checks ask the case-level permissions helper for the restricted task ids, then
 * keep only those the user holds the Tasks right on; each such method calls PopulateBase with the
 * organization before querying the helper. Attachment checks read restriction flags from the
 * MongoDB cases and items collections or through the tasks helper, and ownership checks count
 * tasks in the SQL database. Errors come back as translated strings, with "" meaning allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Permissions;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Case-level permission checks of tasks: a task is restricted through its one case or item
    /// attachment, and a user without admin access needs the Tasks right on that entity.
    /// </summary>
    public class TasksPermissions : ITasksPermissions
    {
        private readonly Func<TrackerContext> _dbFactory;
        private readonly ICaseLevelPermissionsHelper _caseLevelPermissionsHelper;
        private readonly ITasksHelper _tasksHelper;
        private readonly ITranslationsHelperBase _translationsHelperBase;
        private readonly IMongoCollection<BsonDocument> _mongoCases;
        private readonly IMongoCollection<BsonDocument> _mongoItems;

        public TasksPermissions(Func<TrackerContext> dbFactory, IMongoFactory mongoFactory, ICaseLevelPermissionsHelper caseLevelPermissionsHelper,
            ITasksHelper tasksHelper, ITranslationsHelperBase translationsHelperBase)
        {
            _dbFactory = dbFactory;
            _caseLevelPermissionsHelper = caseLevelPermissionsHelper;
            _tasksHelper = tasksHelper;
            _translationsHelperBase = translationsHelperBase;
            // Both collections are resolved once here and reused by IsCLPEntity on every call.
            _mongoCases = mongoFactory.GetCollection<BsonDocument>("cases");
            _mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
        }

        public async Task<List<TypeaheadResult<long>>> RemoveRestrictedTypeaheadResults(List<TypeaheadResult<long>> typeaheadTasks, long userId, long organizationId)
        {
            // Returning early skips PopulateBase and the permission query when there is nothing to
            // filter.
            if (typeaheadTasks.Count == 0)
                return typeaheadTasks;

            _caseLevelPermissionsHelper.PopulateBase(organizationId);
            var ids = typeaheadTasks.Select(t => t.Id).ToArray();
            // Restricted here means the task is under case-level restriction for listing, not yet
            // that this user is barred from it.
            var restrictedIds = await _caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.List, ids, PermissionsEntityType.Task, userId);
            // Example: results 3, 4 and 5, with 4 and 5 restricted and the user holding Tasks list
            // access on 5, give hidden {4}. Tasks 3 and 5 come back in their original order.
            var hiddenIds = restrictedIds
                .Where(id => !_caseLevelPermissionsHelper.HasUserCLPAccessOnModelType(new CLPEntityIdAndType(id, PermissionsEntityType.Task), userId, ModelType.Tasks, AccessType.List))
                .ToHashSet();
            return typeaheadTasks.Where(t => !hiddenIds.Contains(t.Id)).ToList();
        }

        /// <summary>
        /// Reads the entity's stored restriction flag, whoever asks: a case's IsRestricted, an
        /// item's IsPrimaryCaseRestricted. People and entities not found give false.
        /// </summary>
        public async Task<bool> IsCLPEntity(TaskAttachment taskAttachment, long organizationId)
        {
            // The organization sits in a different field per store: cases keep it in
            // OrganizationId and items in CreatingOrgId.
            var (collection, orgField, flag) = taskAttachment.EntityType switch
            {
                TaskAttachmentType.Case => (_mongoCases, "OrganizationId", MongoConstants.CaseIsRestricted),
                TaskAttachmentType.Item => (_mongoItems, "CreatingOrgId", nameof(ItemViewModel.IsPrimaryCaseRestricted)),
                _ => (null, null, null)
            };

            if (collection == null)
            {
                return false;
            }

            // All three conditions must hold on one document, so a restricted entity of another
            // organization counts as not restricted.
            var filter = Builders<BsonDocument>.Filter.Eq("_id", taskAttachment.EntityId)
                         & Builders<BsonDocument>.Filter.Eq(orgField, organizationId)
                         & Builders<BsonDocument>.Filter.Eq(flag, true);

            return await collection.Find(filter).AnyAsync();
        }

        public bool CanUpdateTask(ICollection<TaskAttachment> taskAttachments, bool hasAdminAccess, long userId, long organizationId)
        {
            return HasTasksAccess(taskAttachments, hasAdminAccess, userId, organizationId, AccessType.Update);
        }

        public bool CanCreateTask(ICollection<TaskAttachment> taskAttachments, bool hasAdminAccess, long userId, long organizationId)
        {
            return HasTasksAccess(taskAttachments, hasAdminAccess, userId, organizationId, AccessType.Create);
        }

        private bool HasTasksAccess(ICollection<TaskAttachment> taskAttachments, bool hasAdminAccess, long userId, long organizationId, AccessType accessType)
        {
            // Admins return before PopulateBase, so no permission data is loaded for them.
            if (hasAdminAccess)
            {
                return true;
            }

            _caseLevelPermissionsHelper.PopulateBase(organizationId);

            // Person and other attachments are skipped. All over an empty sequence is true, so a
            // task with no case or item attachment passes.
            return taskAttachments
                .Where(a => a.EntityType == TaskAttachmentType.Case || a.EntityType == TaskAttachmentType.Item)
                .All(a => _caseLevelPermissionsHelper.HasUserCLPAccessOnModelType(
                    new CLPEntityIdAndType(a.EntityId, TranslateTaskAttachmentTypeToPermissionsEntityType(a.EntityType)),
                    userId, ModelType.Tasks, accessType));
        }

        public async Task<bool> CanMassUpdateTasks(long userId, long organizationId, long[] taskIds)
        {
            _caseLevelPermissionsHelper.PopulateBase(organizationId);
            var restrictedIds = await _caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.Update, taskIds, PermissionsEntityType.Task, userId);

            // Only restricted ids are checked, and an empty restricted list gives true. One
            // restricted task without Update access fails the whole batch.
            return restrictedIds.All(id => _caseLevelPermissionsHelper.HasUserCLPAccessOnModelType(
                new CLPEntityIdAndType(id, PermissionsEntityType.Task), userId, ModelType.Tasks, AccessType.Update));
        }

        public async Task<bool> IsTaskRestricted(long taskToCheckId, long userId, long organizationId)
        {
            _caseLevelPermissionsHelper.PopulateBase(organizationId);
            var restrictedIds = await _caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.List, new[] { taskToCheckId }, PermissionsEntityType.Task, userId);

            // This reports whether the task is restricted for listing at all; unlike the typeahead
            // filter, it does not ask whether this user holds access.
            return restrictedIds.Any();
        }

        public async Task<bool> IsUserOwnerTask(long taskId, long userId, long organizationId)
        {
            return await IsUserOwnerTask(new[] { taskId }, userId, organizationId);
        }

        /// <summary>
        /// True when every task is in the organization and was created by the user.
        /// </summary>
        public async Task<bool> IsUserOwnerTask(long[] taskIds, long userId, long organizationId)
        {
            using (var db = _dbFactory())
            {
                // Duplicates are removed before counting. Otherwise ids {5, 5, 7} owned by the
                // user would count 2 rows against 3 ids and fail. An empty array gives 0 == 0,
                // which is true.
                var distinctIds = taskIds.Distinct().ToList();
                var ownedCount = await db.Tsks.CountAsync(t => distinctIds.Contains(t.Id) && t.OrganizationId == organizationId && t.User_Id == userId);

                return ownedCount == distinctIds.Count;
            }
        }

        /// <summary>
        /// The rule the task create and update apply: restricted attachments allow only one
        /// attachment, and a user without admin access needs the Tasks right on it. Returns the
        /// translated error (its key when it has no text, so it never reads as success), or ""
        /// when the attachments may be saved.
        /// </summary>
        public async Task<string> AttachmentsCanBeUpdated(ICollection<TaskAttachment> attachments, long userId, long organizationId, bool hasAdminAccess, long languageTemplateId, bool isCreate = false)
        {
            // Unrestricted attachments return "" at once, whatever their number or the user's
            // rights.
            if (!await _tasksHelper.AnyAttachmentsRestricted(attachments, userId, organizationId))
            {
                return string.Empty;
            }

            // This count check runs before the admin check inside CanCreateTask and CanUpdateTask,
            // so an admin also gets this error for several attachments.
            if (attachments.Count > 1)
            {
                return _translationsHelperBase.GetTranslationOrKey("TASK.CLP.ERROR.MULTIPLE_ATTACHMENTS", languageTemplateId);
            }

            // Example: with one restricted case attachment, no admin access and isCreate true,
            // Create access is checked. Without the Tasks Create right on that case, the
            // no-permission error is returned.
            var canSave = isCreate
                ? CanCreateTask(attachments, hasAdminAccess, userId, organizationId)
                : CanUpdateTask(attachments, hasAdminAccess, userId, organizationId);

            return canSave ? string.Empty : _translationsHelperBase.GetTranslationOrKey("TASK.CLP.ERROR.NO_PERMISSION", languageTemplateId);
        }

        public async Task<string> AttachmentsCanBeCreated(ICollection<TaskAttachment> attachments, long userId, long organizationId, bool hasAdminAccess, long languageTemplateId)
        {
            return await AttachmentsCanBeUpdated(attachments, userId, organizationId, hasAdminAccess, languageTemplateId, true);
        }

        /// <summary>
        /// The update rule applied at creation: a single attachment that is restricted, or that
        /// is a case-level permissions entity, makes the task restricted.
        /// </summary>
        public async Task<bool> IsTaskToBeRestricted(ICollection<TaskAttachment> attachments,
            long userId,
            long organizationId)
        {
            // The count check short-circuits the rest, so no lookup runs for zero or several
            // attachments. IsCLPEntity is only queried when the tasks helper finds nothing
            // restricted.
            return attachments.Count == 1
                && (await _tasksHelper.AnyAttachmentsRestricted(attachments, userId, organizationId)
                    || await IsCLPEntity(attachments.First(), organizationId));
        }

        public PermissionsEntityType TranslateTaskAttachmentTypeToPermissionsEntityType(TaskAttachmentType taskAttachmentType)
        {
            // Person maps to Person here, though HasTasksAccess filters persons out before calling
            // this.
            switch (taskAttachmentType)
            {
                case TaskAttachmentType.Case:
                    return PermissionsEntityType.Case;
                case TaskAttachmentType.Item:
                    return PermissionsEntityType.Item;
                case TaskAttachmentType.Person:
                    return PermissionsEntityType.Person;
                default:
                    // Types without a permissions counterpart map to None.
                    return PermissionsEntityType.None;
            }
        }

        /// <summary>
        /// User_Id holds the task's creator.
        /// </summary>
        public Task<bool> IsTaskCreator(Tsk task, long userId)
        {
            // Wrapped in a completed task so the method fits the async interface without a
            // database call; only the loaded task's User_Id is compared.
            return Task.FromResult(task.User_Id == userId);
        }
    }
}
