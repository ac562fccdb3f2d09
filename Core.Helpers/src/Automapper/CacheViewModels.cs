using Core.Db.Models;
using Core.Db.Mongo;
using MessagePack;
using MongoDB.Bson;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// A form with the list of its custom fields, as DataCache keeps it.
    /// </summary>
    public class CustomFormCache
    {
        public Form Form { get; set; }
        public List<CustomFormItem> CustomFormItems { get; set; }
    }

    /// <summary>
    /// The location fields that DataCache keeps per location id.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class LocationCache
    {
        public long? ParentId { get; set; }
        public bool IsContainer { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The names of a person, as DataCache keeps them under Person-{id}.
    /// </summary>
    [MessagePackObject(keyAsPropertyName: true)]
    public class PersonNamesContainer
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string BusinessName { get; set; }
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// The same names as read from a person document.
    /// </summary>
    public class PersonNamesContainerBson
    {
        public BsonValue Id { get; set; }
        public BsonValue Name { get; set; }
        public BsonValue BusinessName { get; set; }
        public BsonValue Guid { get; set; }
    }
}
