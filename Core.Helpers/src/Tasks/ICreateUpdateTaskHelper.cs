/*
 * Creates and edits tasks. PrecheckNewTask returns a string together with lists of users and user
 * groups. SaveNewTask accepts those same list types alongside the new task info and returns a
 * long. PerformUpdateTask and TaskReassign both take a Tsk already loaded from the database and
 * return a string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;

namespace Core.Helpers.Tasks
{
    public interface ICreateUpdateTaskHelper
    {
        /// <summary>
        /// The result tuple holds a string, a List of User and a List of UserGroup, in that order.
        /// </summary>
        Task<Tuple<string, List<User>, List<UserGroup>>> PrecheckNewTask(NewTaskBasicInfo newTask, TrackerContext db, long userId, long organizationId, long officeId, bool hasAdminAccess, long languageTemplateId);

        /// <summary>
        /// sendTaskCreationEmail defaults to true, so callers that omit it get true.
        /// </summary>
        Task<long> SaveNewTask(NewTaskBasicInfo newTask, TrackerContext db, long userId, long organizationId, long officeId, long languageTemplateId, List<User> users, List<UserGroup> userGroups, bool sendTaskCreationEmail = true);

        /// <summary>
        /// isMassUpdate and updateTaskMessage are passed in with the edited values and the stored
        /// Tsk; restrictCasesToOwner is also required.
        /// </summary>
        Task<string> PerformUpdateTask(TrackerContext db, EditedTaskBasicInfo taskUpdate, Tsk taskFromDb, bool isMassUpdate, bool updateTaskMessage, long organizationId, long officeId, long userId, bool hasAdminAccess, bool restrictCasesToOwner, long languageTemplateId);

        Task<string> TaskReassign(TrackerContext db, ReassignTaskModel task, Tsk taskFromDb, long organizationId, long officeId, long userId, long languageTemplateId);
    }
}
