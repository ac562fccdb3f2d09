/*
 * Reduced case record implementing ICaseMinified: number, current item, officers and officer
 * groups by id and name, offense type, active flag, sequential ids in use and item ids. None of
 * its collections has an initializer, so each stays null until assigned.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using Core.Db.Helpers;
using System.Text.Json.Serialization;
using Core.Db.JsonConverters;

namespace Core.Db.Mongo
{
    public class CaseMinified : ICaseMinified
    {
        public long Id { get; set; }
        public string CaseNumber { get; set; }
        public long CurrentItemId { get; set; }
        public ICollection<long> CaseOfficerIds { get; set; }
        public ICollection<string> CaseOfficers { get; set; }
        public ICollection<long> CaseOfficerGroupIds { get; set; }
        public ICollection<string> CaseOfficerGroups { get; set; }
        public bool Active { get; set; }
        public string OffenseType { get; set; }
        public long OffenseTypeId { get; set; }
        public List<string> SeqCaseIdsInUse { get; set; }
        public List<long> CaseItemIds { get; set; }
    }
}
