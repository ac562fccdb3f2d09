/*
 * Declares the location operations that LocationHelper implements: reading hierarchy rows and
 * their groups, building full name paths, and working out which locations a user may reach or
 * store in. It also declares container creation.
 */
using Core.Db;
using Core.Db.Models;
using Core.Db.Mongo;

namespace Core.Helpers.Locations
{
    /// <summary>
    /// Location hierarchy, access and container operations.
    /// </summary>
    public interface ILocationHelper
    {
        /// <summary>
        /// locationIds is a comma-separated list; in LocationHelper empty entries are skipped, each
        /// other entry must parse as a long, and the query runs on the caller's context.
        /// </summary>
        IQueryable<LocationHierarchy> GetLocationHierarchyNodeList(TrackerContext db, string locationIds);
        Task<LocationHierarchy> GetLocationHierarchyNode(long locationId);
        IEnumerable<long> GetGroupIdListForLocation(LocationHierarchy locationHierarchy);
        Task<string> GetFullLocation(long locationId, long orgId);
        Task GetFullLocations(long orgId, List<ItemViewModel> items);
        Task<List<long>> GetAccessibleLocations(long userId, bool isAdmin, long orgId);
        Task<string> CanUserStoreInLocation(long userId, long locationId, bool isAdmin, bool isOrgAdmin, long orgId);
        Task<(Location location, string error)> CreateAutoNumberedContainer(long orgId, long officeId, long userId, bool isAdmin, bool isOrgAdmin, long languageTemplateId);
        Task<Location> SetContainerLocations(string locationStr, long userId, long officeId, long orgId, bool isAdmin, bool isOrgAdmin);
    }
}
