/*
 * Flattened case history row: all CaseViewModel fields plus the history key, time and user.
 * HistoryId is a string in code but is stored in BSON as an ObjectId.
 */
using Core.Db.Helpers;
using System;
using MongoDB;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace Core.Db.Mongo
{
    public class CaseHistoryViewModel : CaseViewModel
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        public string HistoryId { get; set; }
        public DateTimeOffset? TimeStamp { get; set; }
        public long HistoryUserId { get; set; }
        public string HistoryUserName { get; set; }
    }
}
