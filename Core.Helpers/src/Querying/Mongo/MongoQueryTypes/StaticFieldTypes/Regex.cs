/*
 * Builds a contains filter on a static field: the converted value is turned to text, regex-escaped
 * and matched with no options, so case must match exactly.
 */
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes
{
    /// <summary>
    /// The stored (lower-case) value contains the converted value anywhere.
    /// </summary>
    public class Regex : IStaticMongoQueryType
    {
        public FilterDefinition<BsonDocument> GetQuery(StaticField searchField, SearchViewModel searchVm, BsonValue fieldValue)
        {
            // Escaping keeps characters such as a dot or star literal, and with no anchor the
            // match may fall anywhere in the stored value.
            return Builders<BsonDocument>.Filter.Regex(searchField.FieldName,
                new BsonRegularExpression(System.Text.RegularExpressions.Regex.Escape(fieldValue.ToString())));
        }
    }
}
