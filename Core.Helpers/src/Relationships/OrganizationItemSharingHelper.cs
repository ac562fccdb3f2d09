using Core.Db;
using Core.Db.Models.Enums;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Relationships
{
    /// <summary>
    /// Reads item-sharing relationships between organizations.
    /// </summary>
    public class OrganizationItemSharingHelper : IOrganizationItemSharingHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public OrganizationItemSharingHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        /// <summary>
        /// The organizations on the other side of every active sharing the organization takes
        /// part in, as source or as destination.
        /// </summary>
        public async Task<ICollection<long>> GetActiveOrganizationIds(long orgId)
        {
            using var db = dbFactory();
            var sharings = db.OrganizationItemSharingAccesses.Where(s => s.Status == OrganizationItemSharingStatus.Active);
            return await sharings.Where(s => s.SourceOrganizationId == orgId).Select(s => s.DestinationOrganizationId)
                                 .Union(sharings.Where(s => s.DestinationOrganizationId == orgId).Select(s => s.SourceOrganizationId))
                                 .ToListAsync();
        }
    }
}
