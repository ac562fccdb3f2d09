/*
 * Office-level permission queries. They cover which offices of an organization grant a user a
 * model and access type, whether one office does, which offices a user may pick, and whether items
 * sit in allowed locations.
 */
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;

namespace Core.Helpers.Permissions
{
    /// <summary>
    /// Office-level permission checks for users.
    /// </summary>
    public interface IPermissionsHelper
    {
        IEnumerable<long> GetOfficesWithAccess(ModelType modelType, AccessType accessType, long orgId, long userId);
        IEnumerable<long> GetOfficesWithOnlyOwner(ModelType modelType, AccessType accessType, long orgId, long userId);
        bool HasAccess(ModelType modelType, AccessType accessType, long orgId, long officeId, long userId, bool checkAdmin);
        /// <summary>
        /// The generic form names the ACL table that is checked, an ACLGroup of TEntity whose
        /// EntityId is compared with orgId.
        /// </summary>
        bool HasAccess<TAcl, TEntity>(ModelType modelType, AccessType accessType, long orgId, long officeId, long userId, bool checkAdmin) where TAcl : ACLGroup<TEntity>;
        IEnumerable<long> GetOfficeIdsAccessible(long userId, ModelType modelType, AccessType accessType, bool isAdmin, long orgId, bool includeOwner, bool includeClp);
        List<long> GetIdsOfOfficesUserCanSelect(long orgId, long userId);
        Task<bool> HasOfficePermissions(long userId, long orgId, List<long> officeIds);
        bool AllItemLocationsAccessibleByUser(List<ItemViewModel> items, IEnumerable<long> accessibleLocationIds);
    }
}
