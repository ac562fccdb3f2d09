using Core.Db;
using Core.Db.Models;

namespace Core.Helpers.Users
{
    /// <summary>
    /// Finds users of an organization or of organizations linked to it.
    /// </summary>
    public interface IUserHelper
    {
        Task<User> GetExternalUser(TrackerContext db, long userId, long orgId);
        Task<User> GetUserHomeOrExternalOrg(long userId, long orgId);
    }
}
