/*
 * Describes one legacy CoC record as a MongoDB document and adapts it to the entity, owner and
 * container interfaces. The members in the No mapping region carry the values those interfaces
 * read. The explicit ICLPEntity members report an Items model that can be restricted, and the
 * container hands back the record itself.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Core.Db.Helpers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Core.Db.Mongo
{
    public class LegacyCoCMongo : IEntity, ICLPEntity, IHasOwner, IClpEntityContainer
    {
        #region Fields
        /// <summary>
        /// BsonId maps MongoId to the document _id, which matches LegacyCoCId; the unmapped long Id
        /// is a separate value.
        /// </summary>
        [BsonId]
        public ObjectId MongoId { get; set; }
        public long ItemId { get; set; }
        public string Type { get; set; }
        public string IssuedFrom { get; set; }
        public string IssuedTo { get; set; }
        public string Location { get; set; }
        public long? CustodyId { get; set; }
        public long? LogNum { get; set; }
        public long? ItemNum { get; set; }
        public string Office { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset TransactionDate { get; set; }
        public DateTimeOffset TransactionActivityDate { get; set; }
        public string Signature { get; set; }
        public long OrganizationId { get; set; }
        public DateTimeOffset? ImportTime { get; set; }
        #endregion

        #region No mapping
        [NotMapped]
        public bool IsForbidden { get; set; }
        /// <summary>
        /// Ownership follows ItemSubmittedById, so OwnerId is never null; it reads 0 while that
        /// property is unset.
        /// </summary>
        [NotMapped]
        public long? OwnerId => ItemSubmittedById;
        [NotMapped]
        public long Id { get; set; }
        [NotMapped]
        public virtual long ItemSubmittedById { get; set; }
        #endregion

        #region ICLPEntity interface implmentation
        [NotMapped]
        long ICLPEntity.OfficeId => default;  // Not needed for our sharding algorithm
        [NotMapped]
        ModelType ICLPEntity.ModelType => ModelType.Items;
        [NotMapped]
        bool ICLPEntity.CanBeRestricted => true;
        [NotMapped]
        ICLPEntity IClpEntityContainer.Entity => this;
        #endregion
    }
}
