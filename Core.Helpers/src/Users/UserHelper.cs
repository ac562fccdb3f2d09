using Core.Db;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Core.Helpers.Users
{
    /// <summary>
    /// Finds users of an organization or of organizations linked to it. A user of another
    /// organization is linked when that organization is not private and the user administers the
    /// organization, has a permission in one of its offices, or is a system admin (the rule of
    /// DataCache.GetUser).
    /// </summary>
    public class UserHelper : IUserHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public UserHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        /// <summary>
        /// Runs on the caller's context, so the user is tracked there.
        /// </summary>
        public async Task<User> GetExternalUser(TrackerContext db, long userId, long orgId)
        {
            return await db.Users.Where(u => u.Id == userId && u.OrganizationId != orgId)
                           .Where(HomeOrLinked(orgId))
                           .FirstOrDefaultAsync();
        }

        public async Task<User> GetUserHomeOrExternalOrg(long userId, long orgId)
        {
            using var db = dbFactory();
            return await db.Users.Where(u => u.Id == userId)
                           .Where(HomeOrLinked(orgId))
                           .FirstOrDefaultAsync();
        }

        private static Expression<Func<User, bool>> HomeOrLinked(long orgId)
        {
            return u => u.OrganizationId == orgId
                        || (u.Organization.Private == false
                            && (u.OrgAdmins.Any(o => o.OrganizationId == orgId) || u.UserOfficePermissions.Any(p => p.Office.OrganizationId == orgId) || u.IsAdmin));
        }
    }
}
