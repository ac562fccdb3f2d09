/*
 * Case-level permission operations on entities of one organization. PopulateBase sets that
 * organization for the instance, so it is called before the other members.
 */
using Core.Db.Helpers;
using Core.Db.Models;

namespace Core.Helpers.Permissions
{
    /// <summary>
    /// Case-level permission (CLP) checks and changes for restricted entities.
    /// </summary>
    public interface ICaseLevelPermissionsHelper
    {
        void PopulateBase(long orgId);
        Task<bool> IsIfOwnerRestrictionApplied(long id, long userId, long officeId, ModelType modelType, AccessType accessType, bool hasAdminAccess);
        /// <summary>
        /// Available only for a restricted entity on which the user holds a grant. A null modelType
        /// means the model type mapped from the entity's type.
        /// </summary>
        Task<CaseLevelPermissionsHelper.EntityCLPStatus> GetEntityCLPStatus(AccessType accessType, CLPEntityIdAndType entity, long userId, ModelType? modelType, long? officeId);
        List<CLPEntityIdAndType> GetNotesRelatedToTask(long taskId);
        void RemoveEntityCLPs(CLPEntityIdAndType entity, List<CLPEntityIdAndType> relatedEntities);
        void SetEntityCLP(CLPEntityIdAndType entity, CLPEntityIdAndType parent);
        Task<List<long>> GetRestrictedEntityIds(AccessType accessType, long[] ids, PermissionsEntityType entityType, long userId);
        bool HasUserCLPAccessOnModelType(CLPEntityIdAndType entity, long userId, ModelType modelType, AccessType accessType);
    }
}
