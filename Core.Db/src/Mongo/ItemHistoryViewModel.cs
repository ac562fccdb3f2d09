/*
 * Flattened item history row: all ItemViewModel fields plus the history key, time, user, history
 * type and org sequence number. HistoryId is stored in BSON as an ObjectId and written to JSON
 * through ObjectIdConverter.
 */
using Core.Db.JsonConverters;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;

namespace Core.Db.Mongo
{
    public class ItemHistoryViewModel : ItemViewModel
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        [System.Text.Json.Serialization.JsonConverter(typeof(ObjectIdConverter))]
        public ObjectId HistoryId { get; set; }
        public DateTimeOffset? TimeStamp { get; set; }
        public string HistoryUserName { get; set; }
        public long HistoryUserId { get; set; }
        public HistoryType HistoryType { get; set; }
        public long SeqOrgItemHistoryId { get; set; }
    }
}
