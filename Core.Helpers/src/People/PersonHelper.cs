/*
 * Looks up people by id in the Mongo people collection. It keeps only documents whose
 * OrganizationId is the given organization and maps each one onto the list view model.
 */
using Core.Db.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.People
{
    /// <summary>
    /// Reads people of an organization from the Mongo "people" collection.
    /// </summary>
    public class PersonHelper : IPersonHelper
    {
        private readonly IMongoCollection<BsonDocument> _mongoPeople;

        public PersonHelper(IMongoFactory mongoFactory)
        {
            _mongoPeople = mongoFactory.GetCollection<BsonDocument>("people");
        }

        public async Task<List<PersonViewModelList>> GetPeopleViewModelList(long orgId, long[] ids)
        {
            // An empty id array returns an empty list without querying Mongo.
            if (ids.Length == 0)
            {
                return new List<PersonViewModelList>();
            }

            // Unknown ids and ids of other organizations are dropped, and the result is not put
            // back into the order of ids.
            var filter = Builders<BsonDocument>.Filter.In("_id", ids) &
                         Builders<BsonDocument>.Filter.Eq("OrganizationId", orgId);
            return await _mongoPeople.Find(filter).As<PersonViewModelList>().ToListAsync();
        }
    }
}
