/*
 * One stored history entry for a case: a snapshot of the case under an ObjectId key, plus the
 * time, user and import flag of the change, each marked HSTopLevel. Entity returns that snapshot
 * as an ICLPEntity, or null when none is set.
 */
using Core.Db.Helpers;
using Core.Db.JsonConverters;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace Core.Db.Mongo
{
    public class CaseHistoryMongo : IHistoryMongo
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
        public bool IsImportUpdated { get; set; }

        public CaseViewModel Case { get; set; }

        public ICLPEntity Entity => Case;
    }
}
