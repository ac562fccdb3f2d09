/*
 * PostNoteTask opens its own context and keeps only the given ids that are tasks of the
 * organization. It adds one active NoteTask for each of them, with a single matching
 * NoteHistoryTask, and saves once under the user's id. PostNoteTaskApproval picks the text from
 * the approval flag and posts it through PostNoteTask. It sends the request's one task, the
 * current UTC time and the System source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.Models;
using Core.Helpers.GeneralViewModels;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Tasks
{
    /// <summary>
    /// Posts notes on tasks, each with its first history row, in one save of its own.
    /// </summary>
    public class NoteTaskHelper : INoteTaskHelper
    {
        private readonly Func<TrackerContext> _dbFactory;

        public NoteTaskHelper(Func<TrackerContext> dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>
        /// A System note "Approved for Disposition" or "Rejected for Disposition" on the request's
        /// task.
        /// </summary>
        public async Task PostNoteTaskApproval(DispoAuthApprovalRequest approveRequest, bool isApproved, long userId, long orgId, long officeId)
        {
            var text = isApproved ? "Approved for Disposition" : "Rejected for Disposition";

            await PostNoteTask(userId, orgId, new[] { approveRequest.TaskId }, text, DateTimeOffset.UtcNow, officeId, TskSource.System);
        }

        /// <summary>
        /// A blank text posts nothing, and ids that are not tasks of the organization are skipped.
        /// </summary>
        public async Task PostNoteTask(long userId, long OrganizationId, long[] taskIds, string text, DateTimeOffset dateTime, long officeId, TskSource? tskSource)
        {
            // Null, empty or whitespace text returns before a context is even created.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            using (var db = _dbFactory())
            {
                // Ids are narrowed in the query, so an id listed twice still gives one note. An id
                // from another organization gives none. Example: ids {4, 4, 9} with only 4 in the
                // organization posts one note on task 4.
                var orgTaskIds = await db.Tsks
                    .Where(t => taskIds.Contains(t.Id) && t.OrganizationId == OrganizationId)
                    .Select(t => t.Id)
                    .ToListAsync();

                foreach (var taskId in orgTaskIds)
                {
                    // EntityId carries the task id as well. The history row copies the text, date,
                    // user and source, so the note's first version is recorded with it.
                    db.NoteTasks.Add(new NoteTask
                    {
                        TskId = taskId,
                        EntityId = taskId,
                        Text = text,
                        UserId = userId,
                        Date = dateTime,
                        OfficeId = officeId,
                        Source = tskSource,
                        Active = true,
                        Histories = new List<NoteHistoryTask>
                        {
                            new NoteHistoryTask
                            {
                                Text = text,
                                Date = dateTime,
                                UserId = userId,
                                Active = true,
                                Source = tskSource
                            }
                        }
                    });
                }

                // All notes go out in one save, which also runs when no task matched.
                await db.SaveChangesAsync(userId);
            }
        }
    }
}
