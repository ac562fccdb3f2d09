/*
 * One stored history entry for an item: the ItemHistory snapshot under an ObjectId key, with the
 * time, user, history type, org sequence number and import flag marked HSTopLevel. Entity returns
 * the snapshot as an ICLPEntity, or null when unset.
 */
using Core.Db.Helpers;
using Core.Db.JsonConverters;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace Core.Db.Mongo
{
    public class ItemHistoryMongo : IHistoryMongo
    {
        [BsonId]
        [JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId HistoryId { get; set; }

        [HSTopLevel]
        public DateTime TimeStamp { get; set; }
        [HSTopLevel]
        public long HistoryUserId { get; set; }
        [HSTopLevel]
        public string HistoryUserName { get; set; }
        [HSTopLevel]
        public HistoryType HistoryType { get; set; }
        [HSTopLevel]
        public long SeqOrgItemHistoryId { get; set; }
        [HSTopLevel]
        public bool IsImportUpdated { get; set; }

        public ItemHistory Item { get; set; }

        public ICLPEntity Entity => Item;
    }
}
