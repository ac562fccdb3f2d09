/*
 * Creates, edits and reassigns tasks (Tsk) in the TrackerContext database, resolving assignees,
 * user groups, templates, attachments and form data, then logging and emailing the changes.
 * Creation takes two calls: PrecheckNewTask checks permissions and ids, fills in
 * newTask.TaskTypeId and returns the resolved users and groups, and SaveNewTask takes those lists,
 * may add supervisors, saves the task to get its Id and only then attaches entities.
 * PerformUpdateTask validates the request, builds old and new snapshots for the change log,
 * rewrites the tracked task inside a transaction and applies attachments after the commit.
 * TaskReassign replaces the assignees and moves the task to PendingApproval. Validation failures
 * come back as translated message strings, and an empty string means success.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Models.Enums;
using Core.Db.Mongo;
using Core.Helpers.AutoDispo;
using Core.Helpers.Email;
using Core.Helpers.Exceptions;
using Core.Helpers.Helpers;
using Core.Helpers.Permissions;
using Core.Helpers.Translations;
using Core.Helpers.Users;
using Microsoft.EntityFrameworkCore;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Holds only the injected collaborators, so each call gets its database context, user,
    /// organization and office as arguments and carries no state from one call to the next.
    /// </summary>
    public class CreateUpdateTaskHelper : ICreateUpdateTaskHelper
    {
        /// <summary>
        /// All collaborators are readonly and set once in the constructor; none of them is
        /// reassigned afterwards.
        /// </summary>
        private readonly IGeneralEmailService _emailService;
        private readonly IPermissionsHelper _permissionsHelper;
        private readonly ITasksHelper _tasksHelper;
        private readonly ITasksAttachments _tasksAttachments;
        private readonly ITranslationsHelperBase _translationsHelperBase;
        private readonly ITasksPermissions _tasksPermissions;
        private readonly ITasksLogHelper _tasksLogHelper;
        private readonly IFormHelper _formHelper;
        private readonly IFormTaskHelper _formTaskHelper;
        private readonly IUserHelper _userHelper;
        private readonly IAutoDispoHelper _autoDispoHelper;
        private readonly IMapper _mapper;
        private readonly IDispoAuthHelper _dispoAuthHelper;

        public CreateUpdateTaskHelper(IGeneralEmailService emailService,
            IPermissionsHelper permissionsHelper,
            ITasksHelper tasksHelper,
            ITasksAttachments tasksAttachments,
            ITranslationsHelperBase translationsHelperBase,
            ITasksPermissions tasksPermissions,
            ITasksLogHelper tasksLogHelper,
            IFormHelper formsHelper,
            IFormTaskHelper formTaskHelper,
            IUserHelper userHelper,
            IAutoDispoHelper autoDispoHelper,
            IMapper mapper,
            IDispoAuthHelper dispoAuthHelper)
        {
            _emailService = emailService;
            _permissionsHelper = permissionsHelper;
            _tasksHelper = tasksHelper;
            _tasksAttachments = tasksAttachments;
            _translationsHelperBase = translationsHelperBase;
            _tasksPermissions = tasksPermissions;
            _tasksLogHelper = tasksLogHelper;
            _formHelper = formsHelper;
            _formTaskHelper = formTaskHelper;
            _userHelper = userHelper;
            _autoDispoHelper = autoDispoHelper;
            _mapper = mapper;
            _dispoAuthHelper = dispoAuthHelper;
        }

        /// <summary>
        /// The first item of the returned tuple is an error message, and string.Empty means the new
        /// task may be saved. The checks run in a fixed order and stop at the first failure:
        /// attachment restriction, office access, assigned users, user groups, template, then task
        /// actions. On failure the lists hold whatever was resolved before the check that failed,
        /// so callers should use them only when the message is empty. On success newTask.TaskTypeId
        /// has been overwritten from the template, which SaveNewTask relies on.
        /// </summary>
        public async Task<Tuple<string, List<User>, List<UserGroup>>> PrecheckNewTask(
            NewTaskBasicInfo newTask,
            TrackerContext db,
            long userId,
            long organizationId,
            long officeId,
            bool hasAdminAccess,
            long languageTemplateId)
        {
            var users = new List<User>();
            var userGroups = new List<UserGroup>();

            // Records whether the attachment path already checked permissions, so the
            // office-access check below can be skipped for restricted attachments.
            var anyAttachmentsCLPRestricted = false;

            if (newTask.TaskAttachments.Count > 0)
            {
                if (await _tasksHelper.AnyAttachmentsRestricted(newTask.TaskAttachments, userId, organizationId))
                {
                    anyAttachmentsCLPRestricted = true;

                    // A restricted attachment must be the only attachment; for example, two
                    // attachments where one is restricted are rejected before any permission
                    // lookup runs.
                    if (newTask.TaskAttachments.Count > 1)
                    {
                        var error = _translationsHelperBase.GetTranslationOrEmpty("TASK.CLP.ERROR.MULTIPLE_ATTACHMENTS", languageTemplateId);
                        return Tuple.Create(error, users, userGroups);
                    }

                    var canCreateTask = _tasksPermissions.CanCreateTask(newTask.TaskAttachments, hasAdminAccess, userId, organizationId);
                    if (!canCreateTask)
                    {
                        var error = _translationsHelperBase.GetTranslationOrEmpty("TASK.CLP.ERROR.NO_PERMISSION", languageTemplateId);
                        return Tuple.Create(error, users, userGroups);
                    }
                }
            }

            // The office check runs when there are no attachments, or when none of them is
            // restricted. A single restricted attachment that passed CanCreateTask replaces the
            // office check entirely.
            if (newTask.TaskAttachments.Any() == false || anyAttachmentsCLPRestricted == false)
            {
                if (hasAdminAccess == false)
                {
                    // Non-admins need Update access on the organization entry for this office;
                    // without it the task cannot be created there.
                    var hasOfficeAccess = _permissionsHelper.HasAccess<ACLOrganizations, Organization>(
                        ModelType.Organizations,
                        AccessType.Update,
                        organizationId,
                        officeId,
                        userId,
                        true
                        );

                    if (hasOfficeAccess == false)
                    {
                        var error = _translationsHelperBase.GetTranslationOrEmpty("GENERAL.NO_PERMISSION_CURRENT_OFFICE", languageTemplateId);
                        return Tuple.Create(error, users, userGroups);
                    }
                }
            }

            // Each assigned id is first looked up as a user of this organization, then through
            // GetExternalUser. An id that matches neither stops the loop and is written into the
            // translated message through string.Format, so a {0} placeholder in the translation
            // receives the id, e.g. 42.
            foreach (var uid in newTask.AssignedUserIds)
            {
                var user = await db.Users
                    .SingleOrDefaultAsync(u => u.Id == uid && u.OrganizationId == organizationId);
                if (user != null)
                {
                    users.Add(user);
                    continue;
                }
                var externalUser = await _userHelper.GetExternalUser(db, uid, organizationId);
                if (externalUser != null)
                {
                    users.Add(externalUser);
                    continue;
                }
                var errorTranslation = _translationsHelperBase.GetTranslationOrEmpty("TASK.USER_NOT_FOUND", languageTemplateId);
                var error = string.Format(errorTranslation, uid);
                return Tuple.Create(error, users, userGroups);
            }

            // Groups must belong to the current organization; there is no external fallback as
            // there is for users.
            foreach (var ugid in newTask.UserGroupIds)
            {
                var userGroup = await db.UserGroups.SingleOrDefaultAsync(ug => ug.Id == ugid && ug.OrganizationId == organizationId);
                if (userGroup != null)
                {
                    userGroups.Add(userGroup);
                    continue;
                }

                var errorTranslation = _translationsHelperBase.GetTranslationOrEmpty("TASK.USERGROUP_NOT_FOUND", languageTemplateId);
                var error = string.Format(errorTranslation, ugid);
                return Tuple.Create(error, users, userGroups);
            }

            // The template must belong to the organization. Its TaskTypeId is copied onto newTask
            // so the saved task matches the template's type whatever value the client sent.
            var taskTemplate = await db.TaskTemplates.FirstOrDefaultAsync(x => x.Id == newTask.TaskTemplateId &&
                x.OrganizationId == organizationId);
            if (taskTemplate == null)
            {
                return Tuple.Create("Task Template not found", users, userGroups);
            }

            newTask.TaskTypeId = taskTemplate.TaskTypeId;

            // Runs after the template lookup because action ids are checked within the
            // organization that owns the template's task type.
            if (await DoAllActionsExist(newTask.TaskAttachments, taskTemplate.TaskTypeId, db, organizationId) == false)
            {
                var error = _translationsHelperBase.GetTranslationOrEmpty("TASK.TASK_ACTION_NOT_FOUND", languageTemplateId);
                return Tuple.Create(error, users, userGroups);
            }

            return Tuple.Create(string.Empty, users, userGroups);
        }

        /// <summary>
        /// Returns true when no attachment names an action, and otherwise true only if every
        /// distinct action id exists in the organization. For example, ids [4, 4, 9] give distinct
        /// {4, 9}; the count query must return 2. SingleAsync on the task type throws when the type
        /// is not in the organization, so taskTypeId must be valid before this is called.
        /// </summary>
        private async Task<bool> DoAllActionsExist(ICollection<TaskAttachment> taskAttachments, long taskTypeId, TrackerContext db, long organizationId)
        {
            var doAllActionsExist = true;

            if (taskAttachments.Any())
            {
                // Attachments without a TaskActionId are ignored; if none has one, the database is
                // not queried.
                var taskActionIds = taskAttachments.Select(a => a.TaskActionId)
                    .Where(a => a.HasValue)
                    .ToList();

                if (taskActionIds.Any())
                {
                    var taskType = await db.TaskTypes.SingleAsync(t => t.Id == taskTypeId &&
                        t.OrganizationId == organizationId);

                    var distinctTaskActionIds = taskActionIds.Distinct();
                    var foundActionsCount = await db.TaskActions.Where(a => a.OrganizationId == organizationId &&
                        distinctTaskActionIds.Contains(a.Id)).CountAsync();

                    // Comparing counts works because each distinct id can match at most one
                    // TaskAction row by Id.
                    doAllActionsExist = foundActionsCount == distinctTaskActionIds.Distinct().Count();
                }
            }

            return doAllActionsExist;
        }

        /// <summary>
        /// Expects the users and groups returned by a successful PrecheckNewTask and a newTask
        /// whose TaskTypeId was set there. Supervisors may be appended to the caller's users and
        /// userGroups lists. The task is saved before its attachments are created because
        /// TaskAttachment rows need task.Id. Returns the new task's Id.
        /// </summary>
        public async Task<long> SaveNewTask(
            NewTaskBasicInfo newTask,
            TrackerContext db,
            long userId,
            long organizationId,
            long officeId,
            long languageTemplateId,
            List<User> users,
            List<UserGroup> userGroups,
            bool sendTaskCreationEmail = true)
        {

            // The creator is stamped on the request as well as on the task, so the caller's object
            // reflects who created it.
            newTask.CreatorId = userId;

            var task = new Tsk
            {
                TaskNumber = _tasksHelper.GenerateTaskNumber(userId, officeId, organizationId),
                Title = newTask.Title,
                Message = newTask.Message,
                DateCreated = DateTimeOffset.UtcNow,
                DateUpdated = null,
                Status = TskStatus.New,
                AssignedUsers = new List<TskUser>(),
                UserGroups = new List<UserGroupTsk>(),
                AssignedGroups = new List<TskGroup>(),
                TaskAttachments = new List<TaskAttachment>(),
                Notes = new List<NoteTask>(),
                Items = new List<ItemViewModel>(),
                OrganizationId = organizationId,
                OfficeId = officeId,
                Source = TskSource.User,
                DueDate = newTask.DueDate,
                TaskTemplateId = newTask.TaskTemplateId,
                TaskTypeId = newTask.TaskTypeId,
            };

            // A note is added only for non-blank text. It starts with one active history entry
            // holding the same text and author, so the note has a history record from the first
            // save.
            if (!string.IsNullOrWhiteSpace(newTask.Note))
            {
                var note = new NoteTask
                {
                    Text = newTask.Note,
                    UserId = userId,
                    Date = DateTimeOffset.UtcNow,
                    OfficeId = officeId,
                    Source = TskSource.TaskCreation,
                    Histories = new List<NoteHistoryTask>()
                };
                task.Notes.Add(note);

                note.Histories.Add(new NoteHistoryTask
                {
                    Date = DateTimeOffset.UtcNow,
                    Text = newTask.Note,
                    UserId = userId,
                    Active = true
                });
            }

            // If the organization has supervisors turned off, or has no row, the delivery option
            // is None and the template query is skipped. Otherwise FirstAsync loads the template
            // with its TaskType and throws if the template is not in the organization.
            var isSupervisorEnabled = await db.Organizations.Where(x => x.Id == organizationId).Select(x => x.AddUserSupervisor).SingleOrDefaultAsync();
            var taskDeliveryOption = isSupervisorEnabled == false ? TaskDeliveryOption.None : (await db.TaskTemplates.Include(x => x.TaskType).FirstAsync(t => t.OrganizationId == organizationId && t.Id == newTask.TaskTemplateId)).TaskType.TaskDeliveryOption;
            // Supervisors are considered only when the template's task type has a delivery option,
            // and they are added only when IsSupervisorRequired says so for these attachments.
            if (taskDeliveryOption != TaskDeliveryOption.None)
            {
                var userIds = users.Select(x => x.Id).ToList();

                var usersSupervisors = await db.UserSupervisors.Include(x => x.SupervisorUser).Include(x => x.SupervisorUserGroup).Where(x => userIds.Contains(x.UserId) && x.OrganizationId == organizationId).ToListAsync();

                if (await _dispoAuthHelper.IsSupervisorRequired(newTask.TaskAttachments, organizationId))
                {
                    // Supervisor links may name a user, a group or both, so each is filtered on
                    // its own id before its navigation is used.
                    var supervisorUsers = usersSupervisors.Where(x => x.SupervisorUserId != null).Select(x => x.SupervisorUser).ToList();
                    foreach (var user in supervisorUsers)
                    {
                        users.Add(user);
                    }

                    var supervisorGroups = usersSupervisors.Where(x => x.SupervisorUserGroupId != null).ToList().Select(x => x.SupervisorUserGroup).ToList();
                    foreach (var group in supervisorGroups)
                    {
                        userGroups.Add(group);
                    }
                }
            }

            // Skips users already on the task, so a user given twice or added both directly and as
            // a supervisor yields one TskUser. For example, users [5, 7, 5] give two rows.
            foreach (var user in users)
            {
                if (task.AssignedUsers.Any(x => x.User_Id == user.Id))
                    continue;

                task.AssignedUsers.Add(new TskUser
                {
                    User_Id = user.Id,
                    User = user
                });
            }

            // Groups are deduplicated by id in the same way as users.
            foreach (var userGroup in userGroups)
            {
                if (task.UserGroups.Any(x => x.UserGroup_Id == userGroup.Id))
                    continue;

                task.UserGroups.Add(new UserGroupTsk
                {
                    UserGroup_Id = userGroup.Id,
                    UserGroup = userGroup
                });
            }

            task.User_Id = newTask.CreatorId;

            // The first save writes the task, notes and assignments and fills task.Id for the
            // attachment rows built below.
            db.Tsks.Add(task);
            await db.SaveChangesAsync();

            var taskAttachments = new List<TaskAttachment>();

            // New TaskAttachment objects are built from the request's entity, type and action,
            // tied to the saved task.
            foreach (var attachment in newTask.TaskAttachments)
            {
                var taskAttachment = new TaskAttachment
                {
                    TaskId = task.Id,
                    Task = task,
                    EntityId = attachment.EntityId,
                    EntityType = attachment.EntityType,
                    TaskActionId = attachment.TaskActionId
                };

                taskAttachments.Add(taskAttachment);
            }

            var postNoteAttachmentsContext = string.Empty;
            if (taskAttachments.Count > 0)
            {
                // Attachments go in append-only mode. The restriction flag is computed from the
                // new attachment rows at this point, while the prior-restriction argument is false
                // because the task is new. The returned text is passed to the creation email.
                postNoteAttachmentsContext = await _tasksAttachments.SetTaskAttachments(
                    task.Id,
                    AttachmentsMode.AppendOnly,
                    taskAttachments,
                    false,
                    await _tasksPermissions.IsTaskToBeRestricted(taskAttachments, userId, organizationId),
                    userId,
                    organizationId,
                    officeId,
                    languageTemplateId);
            }

            // Callers can turn off the creation email, for example when they send their own
            // notification.
            if (sendTaskCreationEmail)
            {
                await _emailService.SendTaskEmailNotifications(task, userId, string.Empty, postNoteAttachmentsContext);
            }

            return task.Id;
        }

        /// <summary>
        /// Applies an edit to the tracked taskFromDb and returns an error message, or an empty
        /// string on success. Validation happens first, nothing is saved before the checks pass,
        /// and form data is written in the same transaction as the task fields and assignees. A
        /// mass update skips the restriction checks, form data and attachment changes. Attachments
        /// are applied after the commit, and the email goes out only if the requested template has
        /// EmailUser set.
        /// </summary>
        public async Task<string> PerformUpdateTask(
            TrackerContext db,
            EditedTaskBasicInfo taskUpdate,
            Tsk taskFromDb,
            bool isMassUpdate,
            bool updateTaskMessage,
            long organizationId,
            long officeId,
            long userId,
            bool hasAdminAccess,
            bool restrictCasesToOwner,
            long languageTemplateId)
        {
            var errorMessage = string.Empty;

            var updateDate = DateTimeOffset.UtcNow;
            // Captured before any change so SetTaskAttachments can compare the task's restriction
            // before and after the edit.
            var isPrimaryTaskRestricted = await _tasksPermissions.IsTaskRestricted(taskFromDb.Id, userId, organizationId);
            var isEditedTaskToBeRestricted = false;

            // Null id lists, attachments and form data become empty lists, so the loops, Any()
            // calls and ToList() copies below need no null checks.
            InitializeTaskUpdateFields(taskUpdate);

            // Snapshot of the stored values, taken before anything is changed, which LogChanges
            // and the email compare against the new values. Form values are read through the form
            // helper into a field-name dictionary per form.
            var oldTaskValues = new EditedTaskBasicInfo
            {
                Title = taskFromDb.Title,
                Message = taskFromDb.Message,
                AssignedUserIds = taskFromDb.AssignedUsers.Select(u => u.User_Id).ToList(),
                UserGroupIds = taskFromDb.UserGroups.Select(g => g.UserGroup_Id).ToList(),
                FormData = taskFromDb.Forms == null ? new List<FormDatumTask>() : taskFromDb.Forms.Select(f => new FormDatumTask()
                {
                    Id = f.Id,
                    FormId = f.FormId,
                    Data = f.FormValues.ToDictionary(v => v.FieldName, v => _formHelper.GetFormFieldValue(v))
                }).ToList(),
                DueDate = taskFromDb.DueDate,
                TaskTemplateId = taskFromDb.TaskTemplateId.Value //No need for GetValueOrDefalt as it is structured this way, since the creation of the task for V1
        };

            var isAutoDispositionOn = await _autoDispoHelper.IsAutoDispositionOn(organizationId);

            // Review dates are handled only when one is sent and auto disposition is on for the
            // organization.
            if (taskUpdate.ReviewDate != null && isAutoDispositionOn)
            {
                var casesFromDb = await _tasksAttachments.GetTaskCases(taskUpdate.Id, organizationId, userId, restrictCasesToOwner);

                // Only a task linked to exactly one case takes part. The case's ReviewDate is
                // changed in memory, checked with VerifyCase, and the first error aborts the
                // update before any task field changes.
                if (casesFromDb.Any() && casesFromDb.Count == 1)
                {
                    var caseFromDb = casesFromDb.FirstOrDefault();
                    var oldCaseDate = caseFromDb.ReviewDate;
                    caseFromDb.ReviewDate = taskUpdate.ReviewDate;

                    var autoDispoErrors = await _autoDispoHelper.VerifyCase(caseFromDb, organizationId, languageTemplateId, true, false);

                    if (autoDispoErrors.Any())
                    {
                        errorMessage = autoDispoErrors.FirstOrDefault();
                        return errorMessage;
                    }

                    // The previous review date and notes go into the old snapshot so the log and
                    // SetTaskAttachments can report the review-date change.
                    oldTaskValues.ReviewDate = oldCaseDate;
                    oldTaskValues.ReviewDateNotes = caseFromDb.ReviewDateNotes;
                }
            }

            // editedTask is only a holder for the requested values handed to LogChanges; the
            // changes themselves are written onto taskFromDb later. DueDate and TaskTemplateId
            // start from the stored task, so they stay unchanged unless the creator branch
            // overrides them.
            var editedTask = new Tsk
            {
                Title = taskUpdate.Title,
                Message = updateTaskMessage ? taskUpdate.Message : taskFromDb.Message,
                DateUpdated = updateDate,
                AssignedUsers = new List<TskUser>(),
                UserGroups = new List<UserGroupTsk>(),
                DueDate = taskFromDb.DueDate,
                TaskTemplateId = taskFromDb.TaskTemplateId
            };

            // Admins count as creators without the IsTaskCreator lookup. Only creators may change
            // the due date or template, and other users' requested values for these are ignored,
            // not rejected.
            var isTaskCreator = hasAdminAccess;

            if (isTaskCreator == false)
                isTaskCreator = await _tasksPermissions.IsTaskCreator(taskFromDb, userId);

            if (isTaskCreator)
            {
                if (taskUpdate.DueDate != taskFromDb.DueDate)
                {
                    editedTask.DueDate = taskUpdate.DueDate;
                }

                // When the template differs the requested template is put on the edited copy,
                // and taskFromDb later takes it from editedTaskValues.
                if (taskUpdate.TaskTemplateId != taskFromDb.TaskTemplateId)
                {
                    editedTask.TaskTemplateId = taskUpdate.TaskTemplateId;
                }
            }

            // Assignees may be users of the organization, users holding an office permission in
            // it, its org admins, or users with IsAdmin set, a wider set than creation accepts.
            // The first unknown id ends the update with its translated message.
            foreach (var uid in taskUpdate.AssignedUserIds)
            {
                var user = await db.Users.Include(u => u.UserOfficePermissions).ThenInclude(uop => uop.Office).Include(u => u.OrgAdmins)
                    .SingleOrDefaultAsync(u => u.Id == uid && (u.OrganizationId == organizationId || u.UserOfficePermissions.Any(uop => uop.Office.OrganizationId == organizationId) || u.OrgAdmins.Any(oa => oa.OrganizationId == organizationId) || u.IsAdmin));

                if (user == null)
                {
                    var errorTranslation = _translationsHelperBase.GetTranslationOrEmpty("TASK.USER_NOT_FOUND", languageTemplateId);
                    var error = string.Format(errorTranslation, uid);
                    return errorMessage += error;
                }

                editedTask.AssignedUsers.Add(new TskUser
                {
                    Tsk_Id = editedTask.Id,
                    User_Id = uid,
                    User = user
                });
            }

            // Groups must belong to the organization. The first missing id ends the update before
            // anything is saved.
            foreach (var ugid in taskUpdate.UserGroupIds)
            {
                var userGroup = await db.UserGroups.SingleOrDefaultAsync(ug => ug.Id == ugid && ug.OrganizationId == organizationId);

                if (userGroup == null)
                {
                    var errorTranslation = _translationsHelperBase.GetTranslationOrEmpty("TASK.USERGROUP_NOT_FOUND", languageTemplateId);
                    var error = string.Format(errorTranslation, ugid);
                    return errorMessage += error;
                }

                editedTask.UserGroups.Add(new UserGroupTsk
                {
                    Tsk_Id = editedTask.Id,
                    UserGroup_Id = ugid,
                    UserGroup = userGroup
                });
            }

            // The requested template is checked even when the caller may not change it. Its
            // TaskTypeId drives the action check, and its EmailUser flag decides the email at the
            // end.
            var taskTemplateFromUpdate = await db.TaskTemplates.FirstOrDefaultAsync(x => x.Id == taskUpdate.TaskTemplateId && x.OrganizationId == organizationId);

            if (taskTemplateFromUpdate == null)
            {
                return errorMessage += " Task Template not found";
            }

            if (await DoAllActionsExist(taskUpdate.TaskAttachments, taskTemplateFromUpdate.TaskTypeId, db, organizationId) == false)
            {
                var error = _translationsHelperBase.GetTranslationOrEmpty("TASK.TASK_ACTION_NOT_FOUND", languageTemplateId);
                return errorMessage += error;
            }

            // The new-value snapshot. Due date and template come from editedTask, so a
            // non-creator's snapshot keeps the stored values, while the message follows
            // updateTaskMessage.
            var editedTaskValues = new EditedTaskBasicInfo
            {
                Title = taskUpdate.Title,
                Message = updateTaskMessage ? taskUpdate.Message : taskFromDb.Message,
                AssignedUserIds = taskUpdate.AssignedUserIds.ToList(),
                UserGroupIds = taskUpdate.UserGroupIds.ToList(),
                TaskAttachments = taskUpdate.TaskAttachments,
                ReviewDate = taskUpdate.ReviewDate,
                ReviewDateNotes = taskUpdate.ReviewDateNotes,
                DueDate = editedTask.DueDate,
                TaskTemplateId = editedTask.TaskTemplateId.Value,
            };

            // The change log is built before the attachment restriction checks below. Its text is
            // later extended with form changes and sent in the update email.
            var postNoteFormattedContext = await _tasksLogHelper.LogChanges(oldTaskValues, editedTaskValues, taskFromDb, editedTask, userId, organizationId, officeId, languageTemplateId, isAutoDispositionOn);

            // Mass updates leave isEditedTaskToBeRestricted false and skip these checks, because
            // attachments are not touched on that path.
            if (isMassUpdate == false)
            {
                if (editedTaskValues.TaskAttachments.Any())
                {
                    if (await _tasksHelper.AnyAttachmentsRestricted(editedTaskValues.TaskAttachments, userId, organizationId))
                    {
                        if (editedTaskValues.TaskAttachments.Count > 1)

                        {
                            return errorMessage += _translationsHelperBase.GetTranslationOrEmpty("TASK.CLP.ERROR.MULTIPLE_ATTACHMENTS", languageTemplateId);
                        }

                        //For CLP we are safe to assume that we only have 1 attachment
                        isEditedTaskToBeRestricted = true;
                        // Admins skip the CanUpdateTask check for a restricted attachment, but the
                        // edited task is still marked restricted.
                        if (hasAdminAccess == false)
                        {
                            var hasAccessForTaskAttachments = _tasksPermissions.CanUpdateTask(editedTaskValues.TaskAttachments, false, userId, organizationId);
                            if (hasAccessForTaskAttachments == false)
                            {
                                return errorMessage += _translationsHelperBase.GetTranslationOrEmpty("TASKS.TASK_CANNOT_BE_DISPLAYED_NO_ACCESS", languageTemplateId);
                            }
                        }
                    }
                    else
                    {
                        // Without restricted attachments, the edit is restricted only when there
                        // is exactly one attachment and IsCLPEntity reports it; zero or several
                        // attachments leave it unrestricted.
                        isEditedTaskToBeRestricted = editedTaskValues.TaskAttachments.Count == 1 && await _tasksPermissions.IsCLPEntity(editedTaskValues.TaskAttachments.First(), organizationId);
                    }
                }
            }

            // Scalar fields are copied onto the tracked entity here, so they are saved by the
            // SaveChangesAsync calls inside the transaction.
            taskFromDb.Title = editedTaskValues.Title;
            taskFromDb.Message = editedTaskValues.Message;
            taskFromDb.DueDate = editedTaskValues.DueDate;
            taskFromDb.TaskTemplateId = editedTaskValues.TaskTemplateId;
            taskFromDb.DateUpdated = DateTimeOffset.UtcNow;

            // With the using declaration, the transaction is disposed when the method returns; on
            // the early return for form errors it has not been committed.
            using var transaction = await db.Database.BeginTransactionAsync();
            // The emptied assignment collections are saved first, before rows are added for ids
            // that may match the old ones; only ids are set on the new rows.
            taskFromDb.AssignedUsers = new List<TskUser>();
            taskFromDb.UserGroups = new List<UserGroupTsk>();

            await db.SaveChangesAsync();

            foreach (var uid in editedTaskValues.AssignedUserIds)
            {
                taskFromDb.AssignedUsers.Add(new TskUser
                {
                    User_Id = uid
                });
            }

            foreach (var ugid in editedTaskValues.UserGroupIds)
            {
                taskFromDb.UserGroups.Add(new UserGroupTsk
                {
                    UserGroup_Id = ugid
                });
            }

            if (isMassUpdate == false)
            {
                try
                {
                    // Form data is saved against the tracked task inside the open transaction, and
                    // any non-blank change text is appended to the log text used in the email.
                    var postNoteContextForms = await _formTaskHelper.SaveTaskFormData(db,
                        taskFromDb,
                        taskUpdate,
                        userId,
                        organizationId,
                        officeId,
                        languageTemplateId);
                    if (!string.IsNullOrWhiteSpace(postNoteContextForms))
                    {
                        postNoteFormattedContext += postNoteContextForms;
                    }
                }
                catch (FormDataInvalidException err)
                {
                    // Form errors are returned before the task fields and assignees are
                    // committed.
                    return errorMessage += err.Message;
                }
            }

            // The second save writes the new assignments, and the commit makes the field, assignee
            // and form changes durable together.
            await db.SaveChangesAsync();
            await transaction.CommitAsync();
            var postNoteContextAttachments = string.Empty;
            if (isMassUpdate == false)
            {
                // Attachments are set after the commit, outside the transaction. The call passes
                // the before and after restriction states and the review-date values both from the
                // request and from the snapshot taken earlier.
                postNoteContextAttachments = await _tasksAttachments.SetTaskAttachments(taskFromDb.Id,
                AttachmentsMode.AppendOnly,
                editedTaskValues.TaskAttachments,
                isPrimaryTaskRestricted,
                isEditedTaskToBeRestricted,
                userId,
                organizationId,
                officeId,
                languageTemplateId,
                isAutoDispositionOn,
                taskUpdate.ReviewDate,
                taskUpdate.ReviewDateNotes,
                oldTaskValues.ReviewDate,
                oldTaskValues.ReviewDateNotes);
            }

            // When the requested template has EmailUser off, the update ends here without
            // notifications.
            if (!taskTemplateFromUpdate.EmailUser)
            {
                return errorMessage;
            }

            await _emailService.SendTaskEmailFormattedNotifications(taskFromDb, userId, postNoteFormattedContext, postNoteContextAttachments, oldTaskValues, editedTaskValues);

            return errorMessage;
        }

        /// <summary>
        /// Normalizes the request in place so every collection PerformUpdateTask reads is non-null.
        /// Lists that are already present are left unchanged.
        /// </summary>
        private void InitializeTaskUpdateFields(EditedTaskBasicInfo tasksUpdateRequest)
        {
            if (tasksUpdateRequest.AssignedUserIds == null)
            {
                tasksUpdateRequest.AssignedUserIds = new List<long>();
            }

            if (tasksUpdateRequest.UserGroupIds == null)
            {
                tasksUpdateRequest.UserGroupIds = new List<long>();
            }

            if (tasksUpdateRequest.TaskAttachments == null)
            {
                tasksUpdateRequest.TaskAttachments = new List<TaskAttachment>();
            }

            if (tasksUpdateRequest.FormData == null)
            {
                tasksUpdateRequest.FormData = new List<FormDatumTask>();
            }
        }

        /// <summary>
        /// Replaces all assignees, sets the due date and marks the task PendingApproval, then logs
        /// the reassignment with its reason and may send an email. Unlike PerformUpdateTask it
        /// loads users and groups with one query each and compares counts. The assignment
        /// collections are emptied before validation, and nothing is saved when validation fails.
        /// taskFromDb.TaskTemplate must be loaded, because its EmailUser flag is read at the end.
        /// </summary>
        public async Task<string> TaskReassign(TrackerContext db,
            ReassignTaskModel task,
            Tsk taskFromDb,
            long organizationId,
            long officeId,
            long userId,
            long languageTemplateId)
        {
            // Mapped before any change, so the snapshot holds the previous assignees, due date and
            // status for the log and the email.
            var oldTaskValues = _mapper.Map<EditedTaskBasicInfo>(taskFromDb);

            var updateDate = DateTimeOffset.UtcNow;
            var errorMessage = "";

            taskFromDb.AssignedUsers = new List<TskUser>();
            taskFromDb.UserGroups = new List<UserGroupTsk>();

            if (task.AssignedUserIds.Any())
            {
                // Uses the same eligibility rules for users as PerformUpdateTask, but builds the
                // TskUser rows directly in the query.
                var assignedUsers = await db.Users
                    .Include(u => u.UserOfficePermissions).ThenInclude(uop => uop.Office)
                    .Include(u => u.OrgAdmins)
                    .Where(u => task.AssignedUserIds.Contains(u.Id) && (u.OrganizationId == organizationId ||
                    u.IsAdmin ||
                    u.UserOfficePermissions.Any(uop => uop.Office.OrganizationId == organizationId) ||
                    u.OrgAdmins.Any(oa => oa.OrganizationId == organizationId)))
                    .Select(user => new TskUser
                    {
                        Tsk_Id = task.Id,
                        User_Id = user.Id,
                        User = user
                    }).ToListAsync();

                // The first requested id with no match is reported. For example, ids [3, 8] where
                // only user 3 qualifies give one row against two ids, and 8 is reported.
                if (assignedUsers.Count() != task.AssignedUserIds.Count())
                {
                    var uid = task.AssignedUserIds.Where(x => assignedUsers.Any(y => y.User_Id == x) == false).FirstOrDefault();
                    var errorTranslation = _translationsHelperBase.GetTranslationOrEmpty("TASK.USER_NOT_FOUND", languageTemplateId);
                    var error = string.Format(errorTranslation, uid);
                    return errorMessage += error;
                }

                foreach (var user in assignedUsers)
                {
                    taskFromDb.AssignedUsers.Add(user);
                }
            }

            if (task.UserGroupIds.Any())
            {
                var userGroups = await db.UserGroups
                    .Where(ug => task.UserGroupIds.Contains(ug.Id) &&
                    ug.OrganizationId == organizationId)
                    .Select(userGroup => new UserGroupTsk
                    {
                        Tsk_Id = task.Id,
                        UserGroup_Id = userGroup.Id,
                        UserGroup = userGroup
                    }).ToListAsync();

                // Missing groups are detected the same way: a count mismatch, and then the first
                // requested id that no loaded row matches.
                if (userGroups.Count() != task.UserGroupIds.Count())
                {
                    var ugid = task.UserGroupIds.Where(x => userGroups.Any(y => y.UserGroup_Id == x) == false).FirstOrDefault();
                    var errorTranslation = _translationsHelperBase.GetTranslationOrEmpty("TASK.USERGROUP_NOT_FOUND", languageTemplateId);
                    var error = string.Format(errorTranslation, ugid);
                    return errorMessage += error;
                }

                foreach (var group in userGroups)
                {
                    taskFromDb.UserGroups.Add(group);
                }
            }

            taskFromDb.DueDate = task.DueDate;
            taskFromDb.DateUpdated = updateDate;
            // A reassignment always resets the status to PendingApproval, whatever the task's
            // status was before.
            taskFromDb.Status = TskStatus.PendingApproval;

            await db.SaveChangesAsync();
            // Mapped after the save, so the new snapshot reflects the stored assignees, due date
            // and status for the email comparison.
            var editedTaskValues = _mapper.Map<EditedTaskBasicInfo>(taskFromDb);

            // Log entry for the reassignment with its reason; the returned text becomes the email
            // body context.
            var postNoteFormattedContext = await _tasksLogHelper.LogEscalatedTaskReassignment(taskFromDb, oldTaskValues, task.ReassignReason, userId, organizationId, officeId, languageTemplateId);

            // The email depends on the task's current template; the attachment context is left
            // empty because attachments are not changed here.
            if (!taskFromDb.TaskTemplate.EmailUser)
            {
                return errorMessage;
            }

            await _emailService.SendTaskEmailFormattedNotifications(taskFromDb, userId, postNoteFormattedContext, "", oldTaskValues, editedTaskValues);

            return errorMessage;
        }
    }
}
