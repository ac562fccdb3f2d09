/*
 * Defines access-control rows that join a group to an office or an organization and record a Grant
 * flag. ACLGroup<T> holds the shared columns, and T picks the entity table that EntityId points
 * to; the two subclasses add only static Build factories. Entity Framework reads the ForeignKey
 * attributes to tie each id to its navigation property.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Linq;


namespace Core.Db.Models
{
    // Access Control List : shows what entities can or cant be access according to a user's group memebrship
    public class ACLOffice : ACLGroup<Office>
    {     
        /// <summary>
        /// Sets only EntityId, GroupId and Grant; AccessTypeId and ModelTypeId keep their default
        /// 0.
        /// </summary>
        public static ACLOffice Build(long officeId, long groupId, bool grant)
        {
            return new ACLOffice
                       {
                EntityId = officeId,
                GroupId = groupId,
                Grant = grant
            };
        }
    }

    // Access Control List : shows what entities can or cant be access according to a user's group memebrship
    public class ACLOrganizations : ACLGroup<Organization>
    {     
        public static ACLOrganizations Build(long organizationId, long groupId, long modelType, long accessType, bool grant)
        {
            return new ACLOrganizations
            {
                EntityId = organizationId,
                GroupId = groupId,
                ModelTypeId = modelType,
                AccessTypeId = accessType,
                Grant = grant
            };
        }

        /// <summary>
        /// Loads ModelType and AccessType from db and sets them along with their ids, so the row
        /// references entities tracked by that context. First throws InvalidOperationException when
        /// no row has the given id, so an unknown modelType or accessType stops the build.
        /// </summary>
        public static ACLOrganizations Build(TrackerContext db, long organizationId, long groupId, long modelType, long accessType, bool grant)
        {
            var acl = new ACLOrganizations();
            acl.EntityId = organizationId;
            acl.GroupId = groupId;
            acl.ModelType = db.ModelTypeModels.First(o => o.Id == modelType);
            acl.ModelTypeId = modelType;
            acl.AccessType = db.AccessTypeModels.First(o => o.Id == accessType);
            acl.AccessTypeId = accessType;
            acl.Grant = grant;
            return acl;
        }
    }
                  
    public class ACLGroup<T>
    {
        [Key]
        public long Id { get; set; }  
        public virtual long EntityId { get; set; }
        [ForeignKey("EntityId")]
        public virtual T Entity { get; set; }

        public long GroupId { get; set; }
        [ForeignKey("GroupId")]
        public Group Group { get; set; }
        public long AccessTypeId { get; set; }
        [ForeignKey("AccessTypeId")]
        public AccessTypeModel AccessType { get; set; }
        public long ModelTypeId { get; set; }
        [ForeignKey("ModelTypeId")]
        public ModelTypeModel ModelType { get; set; }
        public bool Grant { get; set; }
    }
}
