/*
 * Writes task change logs: it compares old and new task values and objects, logs the reassignment
 * of an escalated task with its reason, and formats a log message for a user from old and new
 * values.
 */
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using System.Threading.Tasks;

namespace Core.Helpers.Tasks
{
    public interface ITasksLogHelper
    {
        /// <summary>
        /// Takes both the EditedTaskBasicInfo snapshots and the full Tsk objects, before and after,
        /// plus an auto-disposition flag.
        /// </summary>
        Task<string> LogChanges(EditedTaskBasicInfo oldTask, EditedTaskBasicInfo newTask, Tsk oldTaskObject, Tsk newTaskObject, long userId, long organizationId, long officeId, long languageTemplateId, bool isAutoDispositionOn);

        Task<string> LogEscalatedTaskReassignment(Tsk task, EditedTaskBasicInfo oldTaskValues, string reassignReason, long userId, long organizationId, long officeId, long languageTemplateId);

        /// <summary>
        /// Synchronous, unlike the two logging methods above.
        /// </summary>
        string GetUserFormattedTaskLogMessage(long userId, string log, EditedTaskBasicInfo oldTaskValues, EditedTaskBasicInfo newTaskValues);
   }
}
