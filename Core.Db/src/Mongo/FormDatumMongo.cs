/*
 * Stored form data for one entity: which form, the entity, organization, office and visibility,
 * with the answers in the Data string and DateFields naming its date fields. The three empty
 * subclasses give distinct types for item, case and person form data.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Core.Db.JsonConverters;

namespace Core.Db.Mongo
{
    public class FormDatumItemMongo : FormDatumMongo
    {

    }
    public class FormDatumCaseMongo : FormDatumMongo
    {

    }

    public class FormDatumPersonMongo : FormDatumMongo
    {

    }

    public class FormDatumMongo
    {
        [JsonConverter(typeof(NumberToObjectIdStringConverter))]
        public string Id { get; set; }
        public bool Active { get; set; }
        [JsonConverter(typeof(StringToLongConverter))]
        public long EntityId { get; set; }
        public long FormId { get; set; }
        public string FormName { get; set; }
        public IEnumerable<string> DateFields { get; set; }
        public string Data { get; set; }
        public long OrganizationId { get; set; }
        public long OfficeId { get; set; }
        public long VisibilityId { get; set; }
    }
}
