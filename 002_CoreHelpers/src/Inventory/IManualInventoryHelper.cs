using Core.Db.Models;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Inventory
{
    /// <summary>
    /// Narrows a manual inventory search to a random subset of its items.
    /// </summary>
    public interface IManualInventoryHelper
    {
        Task<FilterDefinition<BsonDocument>> AdjustFilterToReturnSubsetOfResults(FilterDefinition<BsonDocument> queryFilter, ExportJob exportJob);
        Task<FilterDefinition<BsonDocument>> AddRandomItemSubsetFilterToQuery(FilterDefinition<BsonDocument> queryFilter, long countAfterTakingSubset);
    }
}
