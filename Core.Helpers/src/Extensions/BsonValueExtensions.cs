using Core.Db.Helpers;
using MongoDB.Bson;

namespace Core.Helpers.Extensions
{
    public static class BsonValueExtensions
    {
        /// <summary>
        /// The value as text; a missing value (null) and a BSON null both give null.
        /// </summary>
        public static string ToNullSafeString(this BsonValue value)
        {
            return value?.ToNullString();
        }
    }
}
