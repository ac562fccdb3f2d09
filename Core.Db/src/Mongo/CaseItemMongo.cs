/*
 * Link record tying a case to an item within an organization, keyed by ObjectId.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;

namespace Core.Db.Mongo
{
    public class CaseItemMongo
    {
        public ObjectId Id { get; set; }
        public long CaseId { get; set; }
        public long ItemId { get; set; }
        public long OrganizationId { get; set; }
    }
}
