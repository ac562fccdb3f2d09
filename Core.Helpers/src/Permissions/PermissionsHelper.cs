/*
 * Answers office-level permission questions from the user's office permission rows and the
 * organization's ACL rows. OfficesWithAccess is the shared query: several methods combine it for
 * IfOwner and for the requested access. When admin is checked, IsAdminOfOrganization gives admins
 * every office. Methods that query open and dispose their own context, so results are materialized
 * before they return.
 */
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Permissions
{
    /// <summary>
    /// Office-level permission checks: a user holds a (model type, access type) pair in an office
    /// when one of the groups the user has there is granted it by the organization's ACL.
    /// </summary>
    public class PermissionsHelper : IPermissionsHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public PermissionsHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public IEnumerable<long> GetOfficesWithAccess(ModelType modelType, AccessType accessType, long orgId, long userId)
        {
            using var db = dbFactory();
            return OfficesWithAccess(db, modelType, accessType, orgId, userId).ToList();
        }

        public IEnumerable<long> GetOfficesWithOnlyOwner(ModelType modelType, AccessType accessType, long orgId, long userId)
        {
            using var db = dbFactory();
            var withAccess = OfficesWithAccess(db, modelType, accessType, orgId, userId).ToList();
            // Offices where only IfOwner is granted. Example: IfOwner in offices 1 and 2 and
            // accessType in office 2 gives [1].
            return OfficesWithAccess(db, modelType, AccessType.IfOwner, orgId, userId).ToList().Except(withAccess).ToList();
        }

        public bool HasAccess(ModelType modelType, AccessType accessType, long orgId, long officeId, long userId, bool checkAdmin)
        {
            // Checks the ACLOrganizations table, whose EntityId is the organization id.
            return HasAccess<ACLOrganizations, Organization>(modelType, accessType, orgId, officeId, userId, checkAdmin);
        }

        public bool HasAccess<TAcl, TEntity>(ModelType modelType, AccessType accessType, long orgId, long officeId, long userId, bool checkAdmin) where TAcl : ACLGroup<TEntity>
        {
            using var db = dbFactory();
            // Admin status is checked only on request; otherwise admins go through the group check
            // like anyone else.
            if (checkAdmin && IsAdminOfOrganization(db, orgId, userId))
            {
                return true;
            }

            // The groups the user holds in that one office, left as a subquery of the ACL check.
            var groupIds = db.UserOfficePermissions.Where(p => p.UserId == userId && p.OfficeId == officeId).Select(p => p.GroupId);
            return db.Set<TAcl>().Any(a => a.EntityId == orgId && groupIds.Contains(a.GroupId)
                                           && a.ModelTypeId == (long)modelType && a.AccessTypeId == (long)accessType && a.Grant);
        }

        /// <summary>
        /// includeClp is accepted for the callers' sake: case-level permissions are per entity and
        /// the callers check them themselves.
        /// </summary>
        public IEnumerable<long> GetOfficeIdsAccessible(long userId, ModelType modelType, AccessType accessType, bool isAdmin, long orgId, bool includeOwner, bool includeClp)
        {
            using var db = dbFactory();
            // Admins get every office of the organization whatever the model or access type.
            if (isAdmin)
            {
                return db.Offices.Where(o => o.OrganizationId == orgId).Select(o => o.Id).ToList();
            }

            var officeIds = OfficesWithAccess(db, modelType, accessType, orgId, userId).ToList();
            if (includeOwner)
            {
                // Union adds the IfOwner offices without duplicating those already present.
                officeIds = officeIds.Union(OfficesWithAccess(db, modelType, AccessType.IfOwner, orgId, userId)).ToList();
            }

            return officeIds;
        }

        public List<long> GetIdsOfOfficesUserCanSelect(long orgId, long userId)
        {
            using var db = dbFactory();
            if (IsAdminOfOrganization(db, orgId, userId))
            {
                return db.Offices.Where(o => o.OrganizationId == orgId).Select(o => o.Id).ToList();
            }

            // Non-admins can select only offices where they hold at least one permission row,
            // whatever its group.
            return db.UserOfficePermissions.Where(p => p.UserId == userId && p.Office.OrganizationId == orgId)
                     .Select(p => p.OfficeId).Distinct().ToList();
        }

        public Task<bool> HasOfficePermissions(long userId, long orgId, List<long> officeIds)
        {
            var selectable = GetIdsOfOfficesUserCanSelect(orgId, userId);
            // The work is synchronous and the task is already complete. An empty officeIds list
            // passes, since All is true for no elements.
            return Task.FromResult(officeIds.All(id => selectable.Contains(id)));
        }

        public bool AllItemLocationsAccessibleByUser(List<ItemViewModel> items, IEnumerable<long> accessibleLocationIds)
        {
            // Items with no location pass, the others need their location among the accessible
            // ids, and an empty item list passes.
            return items.All(i => i.LocationId == null || accessibleLocationIds.Contains(i.LocationId.Value));
        }

        /// <summary>
        /// System admin, or admin of the organization.
        /// </summary>
        private static bool IsAdminOfOrganization(TrackerContext db, long orgId, long userId)
        {
            return db.Users.Any(u => u.Id == userId && (u.IsAdmin || u.OrgAdmins.Any(o => o.OrganizationId == orgId)));
        }

        private static IQueryable<long> OfficesWithAccess(TrackerContext db, ModelType modelType, AccessType accessType, long orgId, long userId)
        {
            // Groups granted the pair by the organization's ACL, kept as a subquery.
            var grantedGroupIds = db.ACLOrganizations
                                    .Where(a => a.EntityId == orgId && a.ModelTypeId == (long)modelType && a.AccessTypeId == (long)accessType && a.Grant)
                                    .Select(a => a.GroupId);
            // Distinct lists an office once even when several of the user's groups grant the pair
            // there.
            return db.UserOfficePermissions
                     .Where(p => p.UserId == userId && p.Office.OrganizationId == orgId && grantedGroupIds.Contains(p.GroupId))
                     .Select(p => p.OfficeId).Distinct();
        }
    }
}
