using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.FieldsSettings;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace Core.Helpers.Mongo
{
    public class MongoPersonHandler : IMongoPersonHandler
    {
        private readonly IMongoFactory mongoFactory;
        private readonly IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper;

        public MongoPersonHandler(IMongoFactory mongoFactory, IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper)
        {
            this.mongoFactory = mongoFactory;
            this.organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
        }

        private IMongoCollection<BsonDocument> People => mongoFactory.GetCollection<BsonDocument>("people");

        /// <summary>
        /// The people come back in the order of the ids, so their names line up with the ids;
        /// missing ids are skipped.
        /// </summary>
        public IEnumerable<PersonViewModel> GetMongoPeople(long[] ids)
        {
            var people = People.Find(Builders<BsonDocument>.Filter.In("_id", ids)).ToList()
                .ToDictionary(p => p["_id"].ToInt64(), p => BsonSerializer.Deserialize<PersonViewModel>(p));
            return ids.Where(people.ContainsKey).Select(id => people[id]).ToList();
        }

        public async Task<PersonViewModel> GetMongoPersonByIdOnly(long id)
        {
            var person = await People.Find(Builders<BsonDocument>.Filter.Eq("_id", id)).FirstOrDefaultAsync();
            return person == null ? null : BsonSerializer.Deserialize<PersonViewModel>(person);
        }

        /// <summary>
        /// The person may belong to any organization.
        /// </summary>
        public Task<PersonViewModel> GetPersonFromAnyOrg(long id) => GetMongoPersonByIdOnly(id);

        /// <summary>
        /// A person of the organization, or with includeShared one the organization is among the
        /// external organizations of; the fields the organization hides for people are left out
        /// when the rules apply.
        /// </summary>
        public async Task<BsonDocument> GetPersonBson(long personId, long orgId, bool applyFieldsSettingsRules, bool includeShared)
        {
            var filter = Builders<BsonDocument>.Filter;
            var orgFilter = filter.Eq("OrganizationId", orgId);
            if (includeShared)
                orgFilter |= filter.AnyEq("ExternalOrganizationIds", orgId);

            var find = People.Find(filter.Eq("_id", personId) & orgFilter);
            if (applyFieldsSettingsRules)
                find = await MongoItemHandler.WithoutHiddenFields(find, organizationFieldsSettingsHelper, FieldEntityType.Person, orgId);
            return await find.FirstOrDefaultAsync();
        }
    }
}
