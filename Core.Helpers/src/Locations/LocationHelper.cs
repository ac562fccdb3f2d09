using Core.Db;
using Core.Db.Models;
using Core.Db.Mongo;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Locations
{
    /// <summary>
    /// Location hierarchy, access and container operations. A location is accessible to a user
    /// when the groups of the location or of one of its ancestors meet the user's groups in the
    /// location's office. The container methods call stored procedures and run on SQL Server only.
    /// </summary>
    public class LocationHelper : ILocationHelper
    {
        private readonly Func<TrackerContext> dbFactory;

        public LocationHelper(Func<TrackerContext> dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public IQueryable<LocationHierarchy> GetLocationHierarchyNodeList(TrackerContext db, string locationIds)
        {
            var ids = locationIds.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
            return db.LocationHierarchy.Where(h => ids.Contains(h.Id));
        }

        /// <summary>
        /// The location's first hierarchy row whose lineage is a path ("/1/2/"), or null.
        /// </summary>
        public async Task<LocationHierarchy> GetLocationHierarchyNode(long locationId)
        {
            using var db = dbFactory();
            return await db.LocationHierarchy.FirstOrDefaultAsync(h => h.Id == locationId && h.Lineage.StartsWith("/"));
        }

        /// <summary>
        /// Groups of the location and of every ancestor in its lineage.
        /// </summary>
        public IEnumerable<long> GetGroupIdListForLocation(LocationHierarchy locationHierarchy)
        {
            var ids = LineageIds(locationHierarchy);
            using var db = dbFactory();
            return db.GroupLocations.Where(g => ids.Contains(g.Location_Id)).Select(g => g.Group_Id).Distinct().ToList();
        }

        /// <summary>
        /// Names from the top location down to this one, joined by "/"; empty when the location
        /// is not in one of the organization's offices.
        /// </summary>
        public async Task<string> GetFullLocation(long locationId, long orgId)
        {
            var locations = await GetOrganizationLocations(orgId);
            return FullLocation(locations, locationId);
        }

        public async Task GetFullLocations(long orgId, List<ItemViewModel> items)
        {
            var locations = await GetOrganizationLocations(orgId);
            foreach (var item in items)
            {
                item.FullLocation = item.LocationId.HasValue ? FullLocation(locations, item.LocationId.Value) : string.Empty;
            }
        }

        public async Task<List<long>> GetAccessibleLocations(long userId, bool isAdmin, long orgId)
        {
            using var db = dbFactory();
            if (isAdmin)
            {
                return await db.Locations.Where(l => l.Office.OrganizationId == orgId).Select(l => l.Id).ToListAsync();
            }

            var orgAdminOrgIds = await db.Users.Where(u => u.Id == userId).SelectMany(u => u.OrgAdmins).Select(o => o.OrganizationId).ToListAsync();
            var accessible = await db.GetLocationsWhereUserIsOrgAdminIQueryble(orgAdminOrgIds).ToListAsync();

            var permissions = await db.UserOfficePermissions.Where(p => p.UserId == userId).Select(p => new { p.OfficeId, p.GroupId }).ToListAsync();
            var officeIds = permissions.Select(p => p.OfficeId).Distinct().ToList();
            var locations = await db.Locations.Where(l => officeIds.Contains(l.OfficeId)).Select(l => new { l.Id, l.OfficeId }).ToListAsync();
            var locationIds = locations.Select(l => l.Id).ToList();
            var lineages = (await db.LocationHierarchy.Where(h => locationIds.Contains(h.Id)).ToListAsync())
                           .Where(h => h.Lineage != null && h.Lineage.StartsWith("/"))
                           .GroupBy(h => h.Id).ToDictionary(g => g.Key, g => LineageIds(g.First()));
            var lineageIds = lineages.Values.SelectMany(ids => ids).Distinct().ToList();
            var groupLocations = await db.GroupLocations.Where(g => lineageIds.Contains(g.Location_Id)).Select(g => new { g.Location_Id, g.Group_Id }).ToListAsync();

            foreach (var location in locations.Where(l => lineages.ContainsKey(l.Id)))
            {
                var userGroupIds = permissions.Where(p => p.OfficeId == location.OfficeId).Select(p => p.GroupId);
                var locationGroupIds = groupLocations.Where(g => lineages[location.Id].Contains(g.Location_Id)).Select(g => g.Group_Id);
                if (locationGroupIds.Intersect(userGroupIds).Any())
                {
                    accessible.Add(location.Id);
                }
            }

            return accessible.Distinct().ToList();
        }

        /// <summary>
        /// Empty when the user may store items in the location; otherwise the translation key of
        /// the reason.
        /// </summary>
        public async Task<string> CanUserStoreInLocation(long userId, long locationId, bool isAdmin, bool isOrgAdmin, long orgId)
        {
            Location location;
            using (var db = dbFactory())
            {
                location = await db.Locations.FirstOrDefaultAsync(l => l.Id == locationId && l.Office.OrganizationId == orgId);
            }

            if (location == null)
            {
                return "PERMISSIONS.FORBIDDEN_NO_ACCESS";
            }

            if (!location.Active)
            {
                return "LOCATION.INACTIVE_MSG";
            }

            if (!isAdmin && !isOrgAdmin && !(await GetAccessibleLocations(userId, false, orgId)).Contains(locationId))
            {
                return "PERMISSIONS.FORBIDDEN_NO_ACCESS";
            }

            return string.Empty;
        }

        /// <summary>
        /// SQL Server only: the name comes from the GetNextContainerNumber procedure and the
        /// hierarchy row from the AddLocation procedure.
        /// </summary>
        public async Task<(Location location, string error)> CreateAutoNumberedContainer(long orgId, long officeId, long userId, bool isAdmin, bool isOrgAdmin, long languageTemplateId)
        {
            using var db = dbFactory();
            var location = await AddContainer(db, await db.GetNextContainerNumber(orgId), officeId, null, userId);
            return (location, string.Empty);
        }

        /// <summary>
        /// SQL Server only (AddLocation procedure). locationStr is a "/"-separated name path in
        /// the office: existing segments are followed from the top and each missing one is
        /// created as a container under the previous. Returns the last segment.
        /// </summary>
        public async Task<Location> SetContainerLocations(string locationStr, long userId, long officeId, long orgId, bool isAdmin, bool isOrgAdmin)
        {
            var names = (locationStr ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (names.Length == 0)
            {
                throw new BadRequestException("LOCATION.CONTAINER_NAME_REQUIRED");
            }

            using var db = dbFactory();
            Location parent = null;
            foreach (var name in names)
            {
                var parentId = parent?.Id;
                parent = await db.Locations.FirstOrDefaultAsync(l => l.OfficeId == officeId && l.ParentId == parentId && l.Name == name)
                         ?? await AddContainer(db, name, officeId, parent, userId);
            }

            return parent;
        }

        /// <summary>
        /// Saves a new active container under parent (at the top when null) and adds its hierarchy row.
        /// </summary>
        private static async Task<Location> AddContainer(TrackerContext db, string name, long officeId, Location parent, long userId)
        {
            var location = new Location
            {
                Name = name,
                OfficeId = officeId,
                Active = true,
                IsContainer = true,
                CanStoreHere = true,
                Barcode = Guid.NewGuid(),
                ParentId = parent?.Id,
                Level = (short)((parent?.Level ?? 0) + 1)
            };
            if (parent != null)
            {
                parent.HasChildren = true;
            }
            db.Locations.Add(location);
            await db.SaveChangesAsync(userId);
            db.AddLocationHierarchy(location.Id, parent?.Id);
            return location;
        }

        private static List<long> LineageIds(LocationHierarchy locationHierarchy)
        {
            if (string.IsNullOrEmpty(locationHierarchy.Lineage))
            {
                return new List<long> { locationHierarchy.Id };
            }

            return locationHierarchy.Lineage.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
        }

        private async Task<Dictionary<long, LocationWithParent>> GetOrganizationLocations(long orgId)
        {
            using var db = dbFactory();
            return await db.Locations.Where(l => l.Office.OrganizationId == orgId)
                           .ToDictionaryAsync(l => l.Id, l => new LocationWithParent { Name = l.Name, ParentId = l.ParentId });
        }

        /// <summary>
        /// Walks up by ParentId; a parent outside the organization ends the path.
        /// </summary>
        private static string FullLocation(Dictionary<long, LocationWithParent> locations, long locationId)
        {
            if (!locations.TryGetValue(locationId, out var current))
            {
                return string.Empty;
            }

            var names = new List<string> { current.Name };
            while (current.ParentId.HasValue && locations.TryGetValue(current.ParentId.Value, out current))
            {
                names.Insert(0, current.Name);
            }

            return string.Join("/", names);
        }
    }
}
