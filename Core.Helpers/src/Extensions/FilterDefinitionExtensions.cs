using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Extensions
{
    public static class FilterDefinitionExtensions
    {
        /// <summary>
        /// True for a filter that was never set (null) or is the empty filter.
        /// </summary>
        public static bool IsNullOrDefault(this FilterDefinition<BsonDocument> filter)
        {
            return filter == null || filter == FilterDefinition<BsonDocument>.Empty;
        }
    }
}
