/*
 * Posts note tasks in two ways: one method handles an approval request with an approved flag, and
 * the other posts one text with a timestamp to an array of task ids with an optional TskSource.
 */
using Core.Db;
using Core.Helpers.GeneralViewModels;
using System;
using System.Threading.Tasks;
using Core.Db.Models;

namespace Core.Helpers.Tasks
{
    public interface INoteTaskHelper
    {
        Task PostNoteTaskApproval(DispoAuthApprovalRequest approveRequest, bool isApproved, long userId, long orgId, long officeId);

        Task PostNoteTask(long userId, long OrganizationId, long[] taskIds, string text, DateTimeOffset dateTime, long officeId, TskSource? tskSource);
    }
}
