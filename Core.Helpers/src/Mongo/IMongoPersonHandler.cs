/*
 * Declares reads of person documents from Mongo, returned as view models or raw BSON, by id list,
 * by id, or scoped to an organization.
 */
using Core.Db.Mongo;
using MongoDB.Bson;

namespace Core.Helpers.Mongo
{
    /// <summary>
    /// Reads person documents from Mongo.
    /// </summary>
    public interface IMongoPersonHandler
    {
        IEnumerable<PersonViewModel> GetMongoPeople(long[] ids);
        Task<PersonViewModel> GetMongoPersonByIdOnly(long id);
        Task<PersonViewModel> GetPersonFromAnyOrg(long id);
        Task<BsonDocument> GetPersonBson(long personId, long orgId, bool applyFieldsSettingsRules, bool includeShared);
    }
}
