using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Auto_Disposition
{
    /// <summary>
    /// Finds the auto-disposition reviewers through the offices' task-from settings: the user or
    /// user group an office sends its general tasks from.
    /// </summary>
    public class OfficeAutoDispositionReviewerHelper : IOfficeAutoDispositionReviewerHelper
    {
        private readonly Func<TrackerContext> _dbFactory;

        public OfficeAutoDispositionReviewerHelper(Func<TrackerContext> dbFactory)
        {
            _dbFactory = dbFactory;
        }

        /// <summary>
        /// The setting of officeId when it names a user or a group, otherwise that of the
        /// organization's default office. A user gives its email, a group the emails of its
        /// members; an empty list when no reviewer is set.
        /// </summary>
        public async Task<List<string>> GetOrgAutoDispoReviewersEmails(long orgId, long officeId)
        {
            using var db = _dbFactory();

            var offices = await db.Offices
                .Where(o => o.OrganizationId == orgId)
                .Select(o => new OfficeAutoDispositionReviewer
                {
                    OfficeId = o.Id,
                    OfficeName = o.Name,
                    GeneralTaskFromUserId = o.GeneralTaskFromUserId,
                    GeneralTaskFromUserGroupId = o.GeneralTaskFromUserGroupId,
                    IsDefault = o.IsDefaultTaskFrom,
                    IsGeneralTaskFromUser = o.GeneralTaskFromUserId != null
                })
                .ToListAsync();

            var reviewer = offices.FirstOrDefault(o => o.OfficeId == officeId && (o.GeneralTaskFromUserId != null || o.GeneralTaskFromUserGroupId != null))
                           ?? offices.FirstOrDefault(o => o.IsDefault);
            if (reviewer == null)
            {
                return new List<string>();
            }

            var emails = reviewer.IsGeneralTaskFromUser == true
                ? db.Users.Where(u => u.Id == reviewer.GeneralTaskFromUserId).Select(u => u.Email)
                : db.UserGroupUsers.Where(g => g.UserGroup_Id == reviewer.GeneralTaskFromUserGroupId).Select(g => g.User.Email);

            return await emails.Where(e => e != null && e != "").Distinct().ToListAsync();
        }
    }
}
