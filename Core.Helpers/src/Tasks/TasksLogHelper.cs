/*
 * Turns differences between a task's old and new values into translated change lines and records
 * them on the task. Each line's wording comes from a translation key in the caller's language
 * template, falls back to a built-in English text, and is filled with the old and new values. Both
 * logging methods end in PostLog, which saves a non-empty log as a System-source note through the
 * note helper and returns the same text. GetUserFormattedTaskLogMessage only extends a log the
 * caller passes in and posts nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Models;
using Core.Helpers.Translations;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Writes task change logs as System notes on the task, with the texts the migrations seed,
    /// and returns them for the notification email.
    /// </summary>
    public class TasksLogHelper : ITasksLogHelper
    {
        /// <summary>
        /// Each database read opens its own short-lived context from this factory and disposes it
        /// at the end of its using block.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;
        private readonly ITranslationsHelperBase _translationsHelperBase;
        private readonly INoteTaskHelper _noteTaskHelper;

        public TasksLogHelper(Func<TrackerContext> dbFactory, ITranslationsHelperBase translationsHelperBase, INoteTaskHelper noteTaskHelper)
        {
            _dbFactory = dbFactory;
            _translationsHelperBase = translationsHelperBase;
            _noteTaskHelper = noteTaskHelper;
        }

        /// <summary>
        /// Logs the due date, the template's type and subtype and, with auto-disposition on, the
        /// case review date and note; one line each, ending in "&lt;br&gt;". Returns "" when none
        /// of them changed.
        /// </summary>
        public async Task<string> LogChanges(EditedTaskBasicInfo oldTask, EditedTaskBasicInfo newTask, Tsk oldTaskObject, Tsk newTaskObject, long userId, long organizationId, long officeId, long languageTemplateId, bool isAutoDispositionOn)
        {
            // Lines are appended in a fixed order (due date, type, sub type, review date, review
            // note), so the note reads the same way for every edit.
            var log = string.Empty;

            // This is a nullable comparison, so setting, clearing or moving the due date each adds
            // a line. A cleared date prints as an empty pair of quotes because FormatDate turns
            // null into "".
            if (oldTask.DueDate != newTask.DueDate)
            {
                log += ChangeLine("TASK.LOG.DUE.DATE", "Task Due Date was changed from \"{0}\" to \"{1}\"",
                    FormatDate(oldTask.DueDate?.DateTime), FormatDate(newTask.DueDate?.DateTime), languageTemplateId);
            }

            // Type and sub type are not fields of the task itself; they are read through its
            // templates, so a template switch that keeps both names adds no line.
            if (oldTask.TaskTemplateId != newTask.TaskTemplateId)
            {
                using (var db = _dbFactory())
                {
                    // One query loads both templates. Limiting it to the organization means a
                    // template of another organization is not found, and its names log as "".
                    var templates = await db.TaskTemplates
                        .Include(t => t.TaskType)
                        .Include(t => t.TaskSubType)
                        .Where(t => t.OrganizationId == organizationId && (t.Id == oldTask.TaskTemplateId || t.Id == newTask.TaskTemplateId))
                        .ToListAsync();
                    var oldTemplate = templates.SingleOrDefault(t => t.Id == oldTask.TaskTemplateId);
                    var newTemplate = templates.SingleOrDefault(t => t.Id == newTask.TaskTemplateId);

                    // Example: a switch from a template with type Lab and sub type Blood to one
                    // with Lab and Urine adds only the sub type line.
                    var oldType = oldTemplate?.TaskType?.Name ?? string.Empty;
                    var newType = newTemplate?.TaskType?.Name ?? string.Empty;
                    if (oldType != newType)
                    {
                        log += ChangeLine("TASK.LOG.TASK_TYPE", "Task Type was changed from \"{0}\" to \"{1}\"", oldType, newType, languageTemplateId);
                    }

                    var oldSubType = oldTemplate?.TaskSubType?.Name ?? string.Empty;
                    var newSubType = newTemplate?.TaskSubType?.Name ?? string.Empty;
                    if (oldSubType != newSubType)
                    {
                        log += ChangeLine("TASK.LOG.TASK_SUB_TYPE", "Task Sub Type was changed from \"{0}\" to \"{1}\"", oldSubType, newSubType, languageTemplateId);
                    }
                }
            }

            // Review fields are logged only with auto-disposition on and a new review date
            // present, so clearing the review date logs neither the date nor the note.
            if (isAutoDispositionOn && newTask.ReviewDate.HasValue)
            {
                if (oldTask.ReviewDate != newTask.ReviewDate)
                {
                    log += ChangeLine("TASK.LOG.CASE.REVIEW.DATE", "Case Review Date was changed from \"{0}\" to \"{1}\"",
                        FormatDate(oldTask.ReviewDate), FormatDate(newTask.ReviewDate), languageTemplateId);
                }

                // Null and "" count as the same note, so replacing a null note with an empty one
                // adds no line.
                if ((oldTask.ReviewDateNotes ?? string.Empty) != (newTask.ReviewDateNotes ?? string.Empty))
                {
                    log += ChangeLine("TASK.LOG.CASE.REVIEW.NOTE", "Case Review Note was changed from \"{0}\" to \"{1}\"",
                        oldTask.ReviewDateNotes ?? string.Empty, newTask.ReviewDateNotes ?? string.Empty, languageTemplateId);
                }
            }

            return await PostLog(log, oldTaskObject.Id, userId, organizationId, officeId);
        }

        /// <summary>
        /// "Task was Reassigned and Opened. " followed by the new users, the new groups and the
        /// reason, each part only when it has something to say.
        /// </summary>
        public async Task<string> LogEscalatedTaskReassignment(Tsk task, EditedTaskBasicInfo oldTaskValues, string reassignReason, long userId, long organizationId, long officeId, long languageTemplateId)
        {
            // The header is always the first part. Unless its translation is stored empty, the
            // note is posted even with no users, groups or reason.
            var log = _translationsHelperBase.GetTranslationOrDefault("TASKS.CHANGE.LOG.REASSIGN", "Task was Reassigned and Opened. ", languageTemplateId);

            if (task.AssignedUsers != null && task.AssignedUsers.Any())
            {
                // A user without a loaded User entry adds an empty name between the commas rather
                // than being skipped.
                var users = string.Join(", ", task.AssignedUsers.Select(u => u.User?.Name));
                log += string.Format(_translationsHelperBase.GetTranslationOrDefault("TASKS.CHANGE.LOG.REASSIGNED_USERS", "Users List: {0}. ", languageTemplateId), users);
            }

            if (task.UserGroups != null && task.UserGroups.Any())
            {
                var groups = string.Join(", ", task.UserGroups.Select(g => g.UserGroup?.Name));
                log += string.Format(_translationsHelperBase.GetTranslationOrDefault("TASKS.CHANGE.LOG.REASSIGNED_USER_GROUPS", "User Groups List: {0}. ", languageTemplateId), groups);
            }

            if (!string.IsNullOrWhiteSpace(reassignReason))
            {
                log += string.Format(_translationsHelperBase.GetTranslationOrDefault("TASKS.CHANGE.LOG.REASSIGN_REASON", "Reason for Reassignment: {0}. ", languageTemplateId), reassignReason);
            }

            return await PostLog(log, task.Id, userId, organizationId, officeId);
        }

        /// <summary>
        /// Adds "&lt;name&gt; added to Users List. " to the log when the user is newly assigned.
        /// </summary>
        public string GetUserFormattedTaskLogMessage(long userId, string log, EditedTaskBasicInfo oldTaskValues, EditedTaskBasicInfo newTaskValues)
        {
            // Null id lists count as empty. The user is new only when present in the new list and
            // absent from the old one: old {4} and new {4, 9} make 9 new and 4 not.
            var isNewUser = (newTaskValues.AssignedUserIds ?? new List<long>()).Contains(userId)
                            && !(oldTaskValues.AssignedUserIds ?? new List<long>()).Contains(userId);
            if (!isNewUser)
            {
                return log;
            }

            using (var db = _dbFactory())
            {
                // Single throws when the user id is not in the table.
                var user = db.Users.Single(u => u.Id == userId);
                // The line uses the added user's own language template, not the editor's; a user
                // without one reads template 0.
                var line = _translationsHelperBase.GetTranslationOrDefault("TASK.CHANGE.LOG.ESCALATION_NEW_USERS", "{0} added to Users List. ", user.LanguageTemplateId ?? 0);

                return log + string.Format(line, user.Name);
            }
        }

        /// <summary>
        /// The translated text may hold only {0} and {1}, since string.Format throws
        /// FormatException on a higher placeholder; "&lt;br&gt;" separates the lines in the note.
        /// </summary>
        private string ChangeLine(string key, string defaultText, string oldValue, string newValue, long languageTemplateId)
        {
            return string.Format(_translationsHelperBase.GetTranslationOrDefault(key, defaultText, languageTemplateId), oldValue, newValue) + "<br>";
        }

        private static string FormatDate(DateTime? date)
        {
            // Invariant culture keeps the slash separators and month-first order whatever the
            // server's culture; only the date part is written.
            return date?.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture) ?? string.Empty;
        }

        /// <summary>
        /// The log is saved at once as a System note of the task, so it stays even when the caller
        /// stops later.
        /// </summary>
        private async Task<string> PostLog(string log, long taskId, long userId, long organizationId, long officeId)
        {
            // An empty log means nothing changed, so no blank note is created; the empty string is
            // still returned.
            if (!string.IsNullOrEmpty(log))
            {
                await _noteTaskHelper.PostNoteTask(userId, organizationId, new[] { taskId }, log, DateTimeOffset.UtcNow, officeId, TskSource.System);
            }

            return log;
        }
    }
}
