/*
 * Decides and edits case-level restrictions. A CaseLevelPermissionsEntity row marks an entity of
 * one type in an organization. When its IsEntityRestricted flag is set, access comes only from the
 * permission groups tied to that row through user, user-group and office-group rows.
 * RestrictedEntities finds the restricted row, and HasClpGrant resolves the user's groups on it
 * and checks them against the organization's ACL; most methods combine the two. Methods that touch
 * the database each open and dispose their own context, and writes are saved with
 * SaveChangesNoHistory.
 */
using Core.Db;
using Core.Db.Helpers;
using Core.Db.Models;
using Microsoft.EntityFrameworkCore;

namespace Core.Helpers.Permissions
{
    /// <summary>
    /// Case-level permissions helper; holds the CLP status an entity check returns.
    /// Stateful: PopulateBase sets the organization that every other member works in, so one
    /// instance serves one request.
    /// </summary>
    public class CaseLevelPermissionsHelper : ICaseLevelPermissionsHelper
    {
        /// <summary>
        /// Whether a user may reach an entity under case-level permissions.
        /// </summary>
        public enum EntityCLPStatus
        {
            Available,
            NotAvailable
        }

        /// <summary>
        /// Maps entity types to ACL model types. IsIfOwnerRestrictionApplied reads it backwards,
        /// and GetEntityCLPStatus reads it forwards when no model type is passed. A type with no
        /// entry, such as NoteTask, throws KeyNotFoundException in the forward lookup.
        /// </summary>
        private static readonly Dictionary<PermissionsEntityType, ModelType> ModelTypeOfEntityType = new()
        {
            { PermissionsEntityType.Case, ModelType.Cases },
            { PermissionsEntityType.Item, ModelType.Items },
            { PermissionsEntityType.Person, ModelType.People },
            { PermissionsEntityType.Media, ModelType.Media },
            { PermissionsEntityType.Task, ModelType.Tasks }
        };

        private readonly Func<TrackerContext> dbFactory;
        private readonly IPermissionsHelper permissionsHelper;
        /// <summary>
        /// Stays at its default until PopulateBase sets it. Every CLP row lookup and ACL check in
        /// this class filters on it.
        /// </summary>
        private long organizationId;

        public CaseLevelPermissionsHelper(Func<TrackerContext> dbFactory, IPermissionsHelper permissionsHelper)
        {
            this.dbFactory = dbFactory;
            this.permissionsHelper = permissionsHelper;
        }

        public void PopulateBase(long orgId)
        {
            organizationId = orgId;
        }

        /// <summary>
        /// True when the user holds IfOwner but not accessType on the entity. For a restricted
        /// entity this comes from its CLP grants; otherwise it comes from the user's permissions in
        /// officeId. Callers with admin access are never owner-restricted.
        /// </summary>
        public async Task<bool> IsIfOwnerRestrictionApplied(long id, long userId, long officeId, ModelType modelType, AccessType accessType, bool hasAdminAccess)
        {
            if (hasAdminAccess)
            {
                return false;
            }

            using var db = dbFactory();
            // Reverse lookup: a model type with no entry yields default(PermissionsEntityType),
            // and that value is then searched as the entity type.
            var entityType = ModelTypeOfEntityType.FirstOrDefault(p => p.Value == modelType).Key;
            var clpEntity = await RestrictedEntities(db, entityType).FirstOrDefaultAsync(e => e.EntityId == id);
            if (clpEntity != null)
            {
                // Example: groups that grant IfOwner but not accessType give true; granting both
                // gives false, and granting neither gives false.
                return HasClpGrant(db, clpEntity.Id, userId, modelType, AccessType.IfOwner) && !HasClpGrant(db, clpEntity.Id, userId, modelType, accessType);
            }

            // Unrestricted entity: the same rule applied to office permissions, with checkAdmin
            // false because admin access returned above.
            return permissionsHelper.HasAccess(modelType, AccessType.IfOwner, organizationId, officeId, userId, false)
                   && !permissionsHelper.HasAccess(modelType, accessType, organizationId, officeId, userId, false);
        }

        /// <summary>
        /// officeId is not used: case-level permissions do not depend on the office.
        /// </summary>
        public async Task<EntityCLPStatus> GetEntityCLPStatus(AccessType accessType, CLPEntityIdAndType entity, long userId, ModelType? modelType, long? officeId)
        {
            using var db = dbFactory();
            var clpEntity = await RestrictedEntities(db, entity.Type).FirstOrDefaultAsync(e => e.EntityId == entity.Id);
            // An entity with no restricted row is NotAvailable here, whereas
            // HasUserCLPAccessOnModelType lets it through.
            var hasAccess = clpEntity != null && HasClpGrant(db, clpEntity.Id, userId, modelType ?? ModelTypeOfEntityType[entity.Type], accessType);
            return hasAccess ? EntityCLPStatus.Available : EntityCLPStatus.NotAvailable;
        }

        public List<CLPEntityIdAndType> GetNotesRelatedToTask(long taskId)
        {
            using var db = dbFactory();
            // Ids are loaded first and wrapped in memory, one NoteTask entry per note of the task;
            // a task with no notes gives an empty list.
            return db.NoteTasks.Where(n => n.TskId == taskId).Select(n => n.Id).ToList()
                     .Select(id => new CLPEntityIdAndType(id, PermissionsEntityType.NoteTask)).ToList();
        }

        /// <summary>
        /// Deletes the CLP rows of the entity and its related entities, restricted or not, with all
        /// their permission rows, in one save.
        /// </summary>
        public void RemoveEntityCLPs(CLPEntityIdAndType entity, List<CLPEntityIdAndType> relatedEntities)
        {
            using var db = dbFactory();
            var entities = relatedEntities.Append(entity).ToList();
            var entityIds = entities.Select(x => x.Id).ToList();
            // Filters by id in the database, then by id and type in memory, so an id shared by two
            // entity types matches only the type that was asked for.
            var clpEntities = db.CaseLevelPermissionsEntities.Where(e => e.OrganizationId == organizationId && entityIds.Contains(e.EntityId)).ToList()
                                .Where(e => entities.Any(x => x.Id == e.EntityId && x.Type == e.EntityType)).ToList();
            var clpEntityIds = clpEntities.Select(e => e.Id).ToList();

            RemovePermissionRows(db, clpEntityIds);
            db.CaseLevelPermissionsEntities.RemoveRange(clpEntities);
            db.SaveChangesNoHistory();
        }

        /// <summary>
        /// Gives the entity the restriction of its parent: a restricted copy of the parent's row
        /// with the same user, user group and group permissions. An unrestricted parent changes
        /// nothing.
        /// </summary>
        public void SetEntityCLP(CLPEntityIdAndType entity, CLPEntityIdAndType parent)
        {
            using var db = dbFactory();
            var parentEntity = RestrictedEntities(db, parent.Type).FirstOrDefault(e => e.EntityId == parent.Id);
            if (parentEntity == null)
            {
                return;
            }

            // The entity's own row is looked up whether or not it is restricted. An existing row
            // is reused with its old permission rows dropped, so no second row is added.
            var clpEntity = db.CaseLevelPermissionsEntities.FirstOrDefault(e => e.OrganizationId == organizationId && e.EntityType == entity.Type && e.EntityId == entity.Id);
            if (clpEntity == null)
            {
                clpEntity = new CaseLevelPermissionsEntity { OrganizationId = organizationId, EntityType = entity.Type, EntityId = entity.Id };
                db.CaseLevelPermissionsEntities.Add(clpEntity);
            }
            else
            {
                RemovePermissionRows(db, new List<long> { clpEntity.Id });
            }
            clpEntity.IsEntityRestricted = true;

            foreach (var p in db.UserCaseLevelPermissions.Where(p => p.CaseLevelPermissionsEntityId == parentEntity.Id).ToList())
            {
                // New rows point at the entity object rather than its id, so a row added above
                // gets its key when the save inserts it.
                db.UserCaseLevelPermissions.Add(new UserCaseLevelPermission { CaseLevelPermissionsEntity = clpEntity, UserId = p.UserId, PermissionGroupId = p.PermissionGroupId });
            }
            foreach (var p in db.UserGroupCaseLevelPermissions.Where(p => p.CaseLevelPermissionsEntityId == parentEntity.Id).ToList())
            {
                db.UserGroupCaseLevelPermissions.Add(new UserGroupCaseLevelPermission { CaseLevelPermissionsEntity = clpEntity, UserGroupId = p.UserGroupId, PermissionGroupId = p.PermissionGroupId });
            }
            foreach (var p in db.GroupCaseLevelPermissions.Where(p => p.CaseLevelPermissionsEntityId == parentEntity.Id).ToList())
            {
                db.GroupCaseLevelPermissions.Add(new GroupCaseLevelPermission { CaseLevelPermissionsEntity = clpEntity, InitialPermissionGroupId = p.InitialPermissionGroupId, PermissionGroupId = p.PermissionGroupId });
            }

            // One save writes the row, the removed permission rows and the copies together.
            db.SaveChangesNoHistory();
        }

        /// <summary>
        /// accessType and userId do not narrow the result: every restricted id is returned and
        /// the callers check each one.
        /// </summary>
        public async Task<List<long>> GetRestrictedEntityIds(AccessType accessType, long[] ids, PermissionsEntityType entityType, long userId)
        {
            using var db = dbFactory();
            // Distinct gives each entity id once. An empty ids array yields an empty list.
            return await RestrictedEntities(db, entityType).Where(e => ids.Contains(e.EntityId)).Select(e => e.EntityId).Distinct().ToListAsync();
        }

        public bool HasUserCLPAccessOnModelType(CLPEntityIdAndType entity, long userId, ModelType modelType, AccessType accessType)
        {
            using var db = dbFactory();
            var clpEntity = RestrictedEntities(db, entity.Type).FirstOrDefault(e => e.EntityId == entity.Id);
            // Unrestricted entities are open to everyone. Restricted ones need a grant from one of
            // the user's CLP groups.
            return clpEntity == null || HasClpGrant(db, clpEntity.Id, userId, modelType, accessType);
        }

        /// <summary>
        /// Restricted rows of one entity type in the current organization. A row with
        /// IsEntityRestricted false counts as unrestricted throughout this class.
        /// </summary>
        private IQueryable<CaseLevelPermissionsEntity> RestrictedEntities(TrackerContext db, PermissionsEntityType entityType)
        {
            return db.CaseLevelPermissionsEntities.Where(e => e.OrganizationId == organizationId && e.EntityType == entityType && e.IsEntityRestricted);
        }

        /// <summary>
        /// The rule of the GetUserCaseLevelPermissionsSet procedure: the permission groups the user
        /// gets on the entity directly, through a user group or through an office group, and any
        /// grant of the organization's ACL to one of them.
        /// </summary>
        private bool HasClpGrant(TrackerContext db, long clpEntityId, long userId, ModelType modelType, AccessType accessType)
        {
            // This query and the next stay unexecuted and are folded into the SQL of the queries
            // below.
            var userGroupIds = db.UserGroupUsers.Where(u => u.User_Id == userId).Select(u => u.UserGroup_Id);
            // Office groups count only in offices of the current organization.
            var officeGroupIds = db.UserOfficePermissions.Where(p => p.UserId == userId && p.Office.OrganizationId == organizationId).Select(p => p.GroupId);
            // The three sources are loaded separately and joined in memory. Duplicate group ids
            // are harmless because only membership is tested.
            var permissionGroupIds = db.UserCaseLevelPermissions.Where(p => p.CaseLevelPermissionsEntityId == clpEntityId && p.UserId == userId).Select(p => p.PermissionGroupId).ToList()
                .Concat(db.UserGroupCaseLevelPermissions.Where(p => p.CaseLevelPermissionsEntityId == clpEntityId && userGroupIds.Contains(p.UserGroupId)).Select(p => p.PermissionGroupId).ToList())
                .Concat(db.GroupCaseLevelPermissions.Where(p => p.CaseLevelPermissionsEntityId == clpEntityId && officeGroupIds.Contains(p.InitialPermissionGroupId)).Select(p => p.PermissionGroupId).ToList())
                .ToList();

            // Example: if the user gets group 5 on the entity through a user group, the result is
            // true only when the organization's ACL has a granted row for group 5 with this model
            // type and access type.
            return db.ACLOrganizations.Any(a => a.EntityId == organizationId && permissionGroupIds.Contains(a.GroupId)
                                                && a.ModelTypeId == (long)modelType && a.AccessTypeId == (long)accessType && a.Grant);
        }

        /// <summary>
        /// Queues deletion of every user, user-group and group permission row of the given CLP
        /// rows; the caller must save.
        /// </summary>
        private static void RemovePermissionRows(TrackerContext db, List<long> clpEntityIds)
        {
            db.UserCaseLevelPermissions.RemoveRange(db.UserCaseLevelPermissions.Where(p => clpEntityIds.Contains(p.CaseLevelPermissionsEntityId)));
            db.UserGroupCaseLevelPermissions.RemoveRange(db.UserGroupCaseLevelPermissions.Where(p => clpEntityIds.Contains(p.CaseLevelPermissionsEntityId)));
            db.GroupCaseLevelPermissions.RemoveRange(db.GroupCaseLevelPermissions.Where(p => clpEntityIds.Contains(p.CaseLevelPermissionsEntityId)));
        }
    }
}
