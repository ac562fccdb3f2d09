/*
 * Reads tasks from a relational context made per call, and reads cases, items and people as BSON
 * documents from the Mongo "cases", "items" and "people" collections. Entity task lists start from
 * TaskAttachments: GetEntityTasksAttachments or GetCaseItemsTasksAttachments picks the
 * attachments, and FilterTasksAttachments narrows them by organization, status, search, type and
 * subtype. Callers then count the distinct task ids or load one page of tasks ordered by creation
 * date. Case-level permissions are loaded with PopulateBase for the organization before restricted
 * ids are asked for. Mongo cases and people are scoped by OrganizationId, and items by
 * CreatingOrgId.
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
using Core.Helpers.Helpers;
using Core.Helpers.Permissions;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;
using Newtonsoft.Json.Linq;

namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Task numbers, the tasks of a case, item or person (counts, filtered lists and pages), custom
    /// field values of tasks and entities, and the checks of disposition authorization tasks.
    /// </summary>
    public class TasksHelper : ITasksHelper
    {
        /// <summary>
        /// Tasks on one page of an entity's task list; the list request carries no page size.
        /// </summary>
        private const int TasksPageSize = 10;

        /// <summary>
        /// Each method that does not receive a context creates one from this factory and disposes
        /// it before returning. The methods that take a TrackerContext work in the caller's context
        /// and leave saving to the caller.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;
        private readonly ICaseLevelPermissionsHelper _caseLevelPermissionsHelper;
        private readonly IFormHelper _formHelper;
        /// <summary>
        /// Documents are untyped BSON, so fields are read by name, and array fields go through
        /// ArrayOf.
        /// </summary>
        private readonly IMongoCollection<BsonDocument> _mongoCases;
        private readonly IMongoCollection<BsonDocument> _mongoItems;
        private readonly IMongoCollection<BsonDocument> _mongoPeople;

        public TasksHelper(Func<TrackerContext> dbFactory, IMongoFactory mongoFactory, ICaseLevelPermissionsHelper caseLevelPermissionsHelper, IFormHelper formHelper)
        {
            _dbFactory = dbFactory;
            _caseLevelPermissionsHelper = caseLevelPermissionsHelper;
            _formHelper = formHelper;
            _mongoCases = mongoFactory.GetCollection<BsonDocument>("cases");
            _mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
            _mongoPeople = mongoFactory.GetCollection<BsonDocument>("people");
        }

        /// <summary>
        /// Built from its arguments and the UTC time to the millisecond, e.g.
        /// "3-5-7-20260315120000123".
        /// </summary>
        public string GenerateTaskNumber(long taskCreatorId, long officeId, long orgId)
        {
            return $"{orgId}-{officeId}-{taskCreatorId}-{DateTime.UtcNow:yyyyMMddHHmmssfff}";
        }

        public async Task<List<string>> GetCustomFieldValues(Tsk task, string customFieldName)
        {
            using (var db = _dbFactory())
            {
                // Values are matched through their TskForm to the task, so the field's values in
                // every form on the task are returned together.
                var values = await db.TskFormValues
                    .Where(v => v.TskForm.TskId == task.Id && v.FieldName == customFieldName)
                    .ToListAsync();

                // The text comes from IFormHelper.GetFormFieldValue, and values that read as null
                // are dropped.
                return values.Select(v => _formHelper.GetFormFieldValue(v)?.ToString()).Where(v => v != null).ToList();
            }
        }

        /// <summary>
        /// Values of a list field are option values; each is given the Text of its option in the
        /// organization's or a shared form, or stays as it is when no option matches.
        /// </summary>
        public async Task<List<string>> GetCustomFieldValuesNames(List<string> customFieldValues, string customFieldName, long orgId)
        {
            using (var db = _dbFactory())
            {
                // Every schema of the organization's forms and the shared forms is loaded and
                // parsed on each call.
                var schemas = await db.Forms
                    .Where(f => f.OrganizationId == orgId || f.IsSharedForm)
                    .Select(f => f.Schema)
                    .ToListAsync();

                // Options are pooled from every form that has a field of this name, so when two
                // forms share an option value, the first option found supplies the Text.
                var options = schemas
                    .SelectMany(s => JObject.Parse(s)["fields"].ToObject<List<CustomFormItem>>())
                    .Where(f => f.Name == customFieldName && f.Options != null)
                    .SelectMany(f => f.Options)
                    .ToList();

                // Example: options [{Value "a", Text "Alpha"}] and values ["a", "b"] give
                // ["Alpha", "b"].
                return customFieldValues.Select(v => options.FirstOrDefault(o => o.Value == v)?.Text ?? v).ToList();
            }
        }

        public async Task<List<string>> GetCustomFieldValues(List<long> entityIds, TaskAttachmentType entityType, string customFieldName, long orgId)
        {
            // Case and Item are named, and every other type, Person among them, reads the people
            // collection.
            var (collection, orgField) = entityType switch
            {
                TaskAttachmentType.Case => (_mongoCases, "OrganizationId"),
                TaskAttachmentType.Item => (_mongoItems, "CreatingOrgId"),
                _ => (_mongoPeople, "OrganizationId")
            };

            // Ids not found, or found in another organization, are left out without error.
            var entities = await collection
                .Find(Builders<BsonDocument>.Filter.In("_id", entityIds) & Builders<BsonDocument>.Filter.Eq(orgField, orgId))
                .ToListAsync();

            // Each document's form data entries are read, and a data field stored as a JSON string
            // is parsed into a document first. Entries without data, or with any other BSON type,
            // are dropped. Values come from BsonValue.ToString, and a document without the field
            // adds nothing.
            return entities
                .SelectMany(e => ArrayOf(e, MongoConstants.FormDataArray))
                .Select(f => f.AsBsonDocument.GetValue(MongoConstants.FormDataField, BsonNull.Value))
                .Select(data => data.IsString ? BsonDocument.Parse(data.AsString) : data)
                .OfType<BsonDocument>()
                .Where(data => data.Contains(customFieldName))
                .Select(data => data[customFieldName].ToString())
                .ToList();
        }

        public async Task<int> GetEntityTasksCount(long attachmentId, TaskAttachmentType attachmentType, long orgId)
        {
            // Null filters count every task of the entity in the organization, open or closed, of
            // any type.
            return await GetEntityTasksCount(attachmentId, attachmentType, null, null, null, null, orgId);
        }

        public async Task<int> GetEntityTasksCount(long entityId, TaskAttachmentType entityType, bool? isClosed, string search, long? taskTypeId, long? taskSubTypeId, long orgId)
        {
            using (var db = _dbFactory())
            {
                // A task attached to the entity more than once is counted once, because the count
                // is on distinct task ids.
                return await GetEntityTasksAttachments(db, entityId, entityType, isClosed, search, orgId, taskTypeId, taskSubTypeId)
                    .Select(a => a.TaskId)
                    .Distinct()
                    .CountAsync();
            }
        }

        public IQueryable<TaskAttachment> GetCaseItemsTasksAttachments(TrackerContext db, long caseId, bool? isClosed, string search, long orgId)
        {
            // The case document is read synchronously, and only when it belongs to the
            // organization.
            var caseDocument = _mongoCases
                .Find(Builders<BsonDocument>.Filter.Eq("_id", caseId) & Builders<BsonDocument>.Filter.Eq("OrganizationId", orgId))
                .FirstOrDefault();
            // A case that is not found, or that has no "Items" array, gives an empty list, so the
            // query below matches no attachments.
            var itemIds = caseDocument == null ? new List<long>() : ArrayOf(caseDocument, "Items").Select(i => i.ToInt64()).ToList();

            // Only item attachments count here, so tasks attached to the case itself are not part
            // of this list.
            var attachments = db.TaskAttachments.Where(a => a.EntityType == TaskAttachmentType.Item && itemIds.Contains(a.EntityId));

            // No type or subtype filter is applied to a case's item tasks.
            return FilterTasksAttachments(attachments, isClosed, search, orgId, null, null);
        }

        /// <summary>
        /// The search matches the task number, or the email, first or last name of the creator or
        /// of an assigned user.
        /// </summary>
        public IQueryable<TaskAttachment> GetEntityTasksAttachments(TrackerContext db, long entityId, TaskAttachmentType entityType, bool? isClosed, string search, long orgId, long? taskTypeId, long? taskSubTypeId)
        {
            var attachments = db.TaskAttachments.Where(a => a.EntityId == entityId && a.EntityType == entityType);

            return FilterTasksAttachments(attachments, isClosed, search, orgId, taskTypeId, taskSubTypeId);
        }

        private static IQueryable<TaskAttachment> FilterTasksAttachments(IQueryable<TaskAttachment> attachments, bool? isClosed, string search, long orgId, long? taskTypeId, long? taskSubTypeId)
        {
            // The organization check is on the attached task and is applied whatever other filters
            // are given.
            attachments = attachments.Where(a => a.Task.OrganizationId == orgId);

            // Null leaves open and closed tasks alike. False keeps every status other than Closed.
            if (isClosed == true)
            {
                attachments = attachments.Where(a => a.Task.Status == TskStatus.Closed);
            }
            else if (isClosed == false)
            {
                attachments = attachments.Where(a => a.Task.Status != TskStatus.Closed);
            }

            // The search text is matched whole as a substring, not split into words.
            // Whitespace-only text applies no search.
            if (!string.IsNullOrWhiteSpace(search))
            {
                attachments = attachments.Where(a => a.Task.TaskNumber.Contains(search)
                    || a.Task.User.Email.Contains(search) || a.Task.User.FirstName.Contains(search) || a.Task.User.LastName.Contains(search)
                    || a.Task.AssignedUsers.Any(u => u.User.Email.Contains(search) || u.User.FirstName.Contains(search) || u.User.LastName.Contains(search)));
            }

            if (taskTypeId != null)
            {
                // A template type filter excludes tasks whose template has no type.
                attachments = attachments.Where(a => a.Task.TaskTemplate.TaskTypeId == taskTypeId);
            }

            if (taskSubTypeId != null)
            {
                attachments = attachments.Where(a => a.Task.TaskTemplate.TaskSubTypeId == taskSubTypeId);
            }

            return attachments;
        }

        public async Task<long> CountCaseItemsTasks(long caseId, long orgId)
        {
            using (var db = _dbFactory())
            {
                return await GetCaseItemsTasksAttachments(db, caseId, null, null, orgId)
                    .Select(a => a.TaskId)
                    .Distinct()
                    .LongCountAsync();
            }
        }

        /// <summary>
        /// Page numbers start at 1; the page number is taken as it is.
        /// </summary>
        public TaskPaginationInfo GetPaginationDetails(int tasksCount, TasksListRequest request)
        {
            // Example: 25 tasks give Ceiling(2.5) = 3 pages, and 0 tasks give 0 pages.
            return new TaskPaginationInfo
            {
                PageNumber = request.PageNumber,
                PageSize = TasksPageSize,
                TotalCount = tasksCount,
                TotalPages = (int)Math.Ceiling(tasksCount / (double)TasksPageSize)
            };
        }

        public async Task<List<Tsk>> GetEntityTasksPage(IOrderedQueryable<Tsk> tasksQuery, TaskPaginationInfo pagination)
        {
            // Example: page 3 with size 10 skips 20 tasks and takes tasks 21 to 30 of the ordered
            // query.
            return await tasksQuery
                .Skip((pagination.PageNumber - 1) * pagination.PageSize)
                .Take(pagination.PageSize)
                .ToListAsync();
        }

        /// <summary>
        /// Newest first. For a user without admin access, a restricted task the user may not list
        /// comes back marked IsForbidden.
        /// </summary>
        public async Task<List<Tsk>> GetEntityTasksPage(long attachmentId, TaskAttachmentType attachmentType, TaskPaginationInfo paginationInfo, long orgId, long userId, bool hasAdminAccess)
        {
            using (var db = _dbFactory())
            {
                // The task ids stay a query, so they run as a subquery inside the tasks query
                // rather than as a separate round trip.
                var taskIds = GetEntityTasksAttachments(db, attachmentId, attachmentType, null, null, orgId, null, null)
                    .Select(a => a.TaskId);

                // TaskTemplate is included twice so that both TaskType and TaskSubType are loaded.
                var tasks = db.Tsks
                    .Include(a => a.TaskAttachments)
                    .Include(a => a.AssignedUsers).ThenInclude(a => a.User)
                    .Include(a => a.UserGroups).ThenInclude(x => x.UserGroup)
                    .Include(x => x.TaskTemplate).ThenInclude(x => x.TaskType)
                    .Include(x => x.TaskTemplate).ThenInclude(x => x.TaskSubType)
                    .Where(t => taskIds.Contains(t.Id))
                    .OrderByDescending(t => t.DateCreated);

                var page = await GetEntityTasksPage(tasks, paginationInfo);

                // Users with admin access, and empty pages, skip the permission calls entirely.
                if (!hasAdminAccess && page.Any())
                {
                    // PopulateBase must come first, so the permission helper holds the
                    // organization's base data before the restricted ids are asked for.
                    _caseLevelPermissionsHelper.PopulateBase(orgId);
                    // Only the tasks on this page are checked, for List access.
                    var restrictedIds = await _caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.List, page.Select(t => t.Id).ToArray(), PermissionsEntityType.Task, userId);

                    foreach (var task in page.Where(t => restrictedIds.Contains(t.Id)))
                    {
                        // A restricted task stays in the page. IsForbidden becomes true only when
                        // the user has no case-level List access to it on the Tasks model type.
                        task.IsForbidden = !_caseLevelPermissionsHelper.HasUserCLPAccessOnModelType(new CLPEntityIdAndType(task.Id, PermissionsEntityType.Task), userId, ModelType.Tasks, AccessType.List);
                    }
                }

                return page;
            }
        }

        /// <summary>
        /// True when an attached case or item is under case-level permissions, whoever the user
        /// is; people are never restricted.
        /// </summary>
        public async Task<bool> AnyAttachmentsRestricted(ICollection<TaskAttachment> taskAttachments, long userId, long orgId)
        {
            // An empty collection returns before the permission data is loaded.
            if (taskAttachments.Count == 0)
            {
                return false;
            }

            _caseLevelPermissionsHelper.PopulateBase(orgId);

            // Person attachments go into neither list, which is why people are never restricted.
            var caseIds = taskAttachments.Where(a => a.EntityType == TaskAttachmentType.Case).Select(a => a.EntityId).ToArray();
            var itemIds = taskAttachments.Where(a => a.EntityType == TaskAttachmentType.Item).Select(a => a.EntityId).ToArray();

            // The item check runs only when no attached case is restricted.
            return (await _caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.List, caseIds, PermissionsEntityType.Case, userId)).Any()
                || (await _caseLevelPermissionsHelper.GetRestrictedEntityIds(AccessType.List, itemIds, PermissionsEntityType.Item, userId)).Any();
        }

        /// <summary>
        /// A task that already had the destination person loses the source person's attachment
        /// instead of getting a second one.
        /// </summary>
        public async Task UpdateTasksForMergedPeople(long destinationPersonId, long sourcePersonId)
        {
            using (var db = _dbFactory())
            {
                // The source attachments are loaded tracked, so repointing or removing them takes
                // effect on save.
                var sourceAttachments = await db.TaskAttachments
                    .Where(a => a.EntityType == TaskAttachmentType.Person && a.EntityId == sourcePersonId)
                    .ToListAsync();
                var destinationTaskIds = await db.TaskAttachments
                    .Where(a => a.EntityType == TaskAttachmentType.Person && a.EntityId == destinationPersonId)
                    .Select(a => a.TaskId)
                    .ToListAsync();

                foreach (var attachment in sourceAttachments)
                {
                    // Example: the source is on tasks 1 and 2 and the destination is on task 2.
                    // The attachment on task 1 is repointed to the destination, and the one on
                    // task 2 is removed.
                    if (destinationTaskIds.Contains(attachment.TaskId))
                    {
                        db.TaskAttachments.Remove(attachment);
                    }
                    else
                    {
                        attachment.EntityId = destinationPersonId;
                    }
                }

                // Every repoint and removal is written in one save.
                await db.SaveChangesAsync();
            }
        }

        public async Task<string> GetTaskNumber(long taskId, long orgId)
        {
            using (var db = _dbFactory())
            {
                // Returns null when the task does not exist in the organization.
                return await db.Tsks
                    .Where(t => t.Id == taskId && t.OrganizationId == orgId)
                    .Select(t => t.TaskNumber)
                    .SingleOrDefaultAsync();
            }
        }

        public IQueryable<Tsk> SortTasksByType(IQueryable<Tsk> tasks, bool asc, long languageTemplateId)
        {
            // The sort is on the task type's Name, reached through the template.
            return asc ? tasks.OrderBy(t => t.TaskTemplate.TaskType.Name) : tasks.OrderByDescending(t => t.TaskTemplate.TaskType.Name);
        }

        /// <summary>
        /// Moves a New task to In Progress; true only when it did.
        /// </summary>
        public async Task<bool> UpdateTaskStatus(long taskId, long orgId)
        {
            using (var db = _dbFactory())
            {
                // Only a task that is still New matches. An In Progress or Closed task, or one in
                // another organization, returns false with nothing saved.
                var task = await db.Tsks.SingleOrDefaultAsync(t => t.Id == taskId && t.OrganizationId == orgId && t.Status == TskStatus.New);
                if (task == null)
                {
                    return false;
                }

                task.Status = TskStatus.InProgress;
                task.DateUpdated = DateTimeOffset.UtcNow;
                await db.SaveChangesAsync();

                return true;
            }
        }

        /// <summary>
        /// Emails of the officers of the attached cases and of the primary cases of the attached
        /// items.
        /// </summary>
        public async Task<List<string>> GetTaskOfficersEmails(int taskId)
        {
            using (var db = _dbFactory())
            {
                // The organization is read through the attachment's task, so a task with no
                // attachments gives none.
                var attachments = await db.TaskAttachments
                    .Where(a => a.TaskId == taskId)
                    .Select(a => new { a.EntityId, a.EntityType, a.Task.OrganizationId })
                    .ToListAsync();
                // With no attachments, the method returns before any Mongo query.
                if (!attachments.Any())
                {
                    return new List<string>();
                }

                // All attachments belong to the one task, so the first one gives the task's
                // organization.
                var orgId = attachments.First().OrganizationId;
                var caseIds = attachments.Where(a => a.EntityType == TaskAttachmentType.Case).Select(a => a.EntityId).ToList();
                var itemIds = attachments.Where(a => a.EntityType == TaskAttachmentType.Item).Select(a => a.EntityId).ToList();

                // Cases are scoped by OrganizationId, and items by CreatingOrgId.
                var cases = await _mongoCases
                    .Find(Builders<BsonDocument>.Filter.In("_id", caseIds) & Builders<BsonDocument>.Filter.Eq("OrganizationId", orgId))
                    .ToListAsync();
                var items = await _mongoItems
                    .Find(Builders<BsonDocument>.Filter.In("_id", itemIds) & Builders<BsonDocument>.Filter.Eq("CreatingOrgId", orgId))
                    .ToListAsync();

                // Officer ids come from CaseOfficerIds on cases and PrimaryCaseOfficerIds on
                // items. A document without the array adds none, and an officer who appears twice
                // is reduced by the Distinct below.
                var officerIds = cases.SelectMany(c => ArrayOf(c, "CaseOfficerIds"))
                    .Concat(items.SelectMany(i => ArrayOf(i, "PrimaryCaseOfficerIds")))
                    .Select(id => id.ToInt64())
                    .ToList();

                // Users with a null or empty email are skipped, and each address is returned once.
                return await db.Users
                    .Where(u => officerIds.Contains(u.Id) && u.Email != null && u.Email != "")
                    .Select(u => u.Email)
                    .Distinct()
                    .ToListAsync();
            }
        }

        public async Task<bool> UseDispoAuthAction(long taskTypeId, long orgId)
        {
            using (var db = _dbFactory())
            {
                // True when any template of this task type in the organization has the flag set.
                return await db.TaskTemplates.AnyAsync(t => t.TaskTypeId == taskTypeId && t.OrganizationId == orgId && t.UseDispositionAuthorizationActions);
            }
        }

        /// <summary>
        /// The task is tracked by db, so the caller can change and save it.
        /// </summary>
        public async Task<(Tsk, string)> GetAndVerifyDispoAuthTask(TrackerContext db, long taskId, long orgId)
        {
            // TaskTemplate is loaded along with the task so that the flag below can be read from
            // it.
            var task = await db.Tsks.Include(t => t.TaskTemplate).SingleOrDefaultAsync(t => t.Id == taskId && t.OrganizationId == orgId);

            if (task == null)
            {
                return (null, "Task not found");
            }

            // A task with no template counts as not using the actions. The task is still returned,
            // together with the message.
            if (task.TaskTemplate?.UseDispositionAuthorizationActions != true)
            {
                return (task, "Task does not use Disposition Authorization Actions");
            }

            // A null message means the task passed both checks.
            return (task, null);
        }

        /// <summary>
        /// Every item attached to the task has a primary or a secondary action stored as Int64.
        /// </summary>
        public async Task<bool> AllItemsActionsSet(long taskId)
        {
            using (var db = _dbFactory())
            {
                var itemIds = await db.TaskAttachments
                    .Where(a => a.EntityType == TaskAttachmentType.Item && a.TaskId == taskId)
                    .Select(a => a.EntityId)
                    .ToListAsync();

                // Only actions stored with the BSON type Int64 count. Example: an item whose
                // action id is null, or stored as Int32, does not match.
                var withAction = Builders<BsonDocument>.Filter.In("_id", itemIds)
                    & (Builders<BsonDocument>.Filter.Type("DispositionAuthorizationActionId", BsonType.Int64)
                       | Builders<BsonDocument>.Filter.Type("DispositionAuthorizationSecondaryActionId", BsonType.Int64));

                // A task with no items gives 0 == 0 and returns true.
                return await _mongoItems.Find(withAction).CountDocumentsAsync() == itemIds.Count;
            }
        }

        /// <summary>
        /// A missing field, or a value that is not an array, gives an empty array, so callers can
        /// enumerate the result without checks.
        /// </summary>
        private static BsonArray ArrayOf(BsonDocument document, string field)
        {
            return document.GetValue(field, BsonNull.Value) as BsonArray ?? new BsonArray();
        }
    }
}
