/*
 * Frees license slots whose holders have been inactive longer than the organization's timeout plus
 * idle minutes, marking those users as logged out and deleting their usage rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Core.Db;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.License_Manager
{
    public class LicenseManager : ILicenseManager
    {
        private enum CalType
        {
            Org,
            Office,
            User
        }

        private readonly Func<TrackerContext> _dbFactory;

        public LicenseManager(Func<TrackerContext> dbFactory)
        {
            _dbFactory = dbFactory;
        }

        public async Task CleanExpiredLicenses(long orgId)
        {
            using var db = _dbFactory();

            var org = await db.Organizations.SingleAsync(i => i.Id == orgId);

            var ts = org.Timeout + org.Idle;
            // For example, Timeout 20 and Idle 10 remove usages whose last activity was more than
            // 30 minutes before now, in local time.
            var minDate = System.DateTime.Now - TimeSpan.FromMinutes(ts);

            // Include loads each usage's User so the loop below can set IsLoggedIn on it.
            var currentLicenseToRemove = db.CurrentLicenseUsages.Include(x=> x.User).Where(i => i.LastActivity < minDate && i.OrganizationId == orgId).ToList();

            foreach(var currentLicenseUsage in currentLicenseToRemove){
                currentLicenseUsage.User.IsLoggedIn = false;
            }

            db.SaveChanges();

            db.CurrentLicenseUsages.RemoveRange(currentLicenseToRemove);
            await db.SaveChangesAsync();
        }
    }
}
