using Core.Helpers.Exports;
using Core.Db.Models;
using MongoDB.Driver;
using Core.Helpers.DiscrepancyReports;
using Core.Db.Mongo;
using MongoDB.Bson;
using System.Threading.Tasks;
using System.Linq;
using Core.Helpers.DiscrepancyReports;
using System.Collections.Generic;

namespace Core.Helpers.Inventory
{
    public class ManualInventoryHelper : IManualInventoryHelper
    {
        private readonly IMongoCollection<BsonDocument> _mongoItems;
        private readonly IDiscReportMethods _drMethods;

        public ManualInventoryHelper(
            IMongoFactory mongo,
            IDiscReportMethods drMethods)
        {
            _mongoItems = mongo.GetCollection<BsonDocument>("items");
            _drMethods = drMethods;
        }

        /// <summary>
        /// Takes a subset of all items results, and returns a new filter limiting the ids to this subset
        /// </summary>
        /// <param name="queryFilter"> Original filter with all queries </param>
        public async Task<FilterDefinition<BsonDocument>> AdjustFilterToReturnSubsetOfResults(
            FilterDefinition<BsonDocument> queryFilter,
            ExportJob exportJob)
        {
            // The count and the id fetch are separate queries, so items added in between can make
            // the subset size differ slightly.
            var totalCount = await _mongoItems.Find(queryFilter).CountDocumentsAsync();
            var countAfterTakingSubset = _drMethods.GetCountOfItemsToReturnForSearch(totalCount, exportJob);
            // Returns the original filter narrowed to a random set of ids sized by the export job.
            queryFilter = await AddRandomItemSubsetFilterToQuery(queryFilter, countAfterTakingSubset);
            return queryFilter;
        }

        public async Task<FilterDefinition<BsonDocument>> AddRandomItemSubsetFilterToQuery(
            FilterDefinition<BsonDocument> queryFilter,
            long countAfterTakingSubset)
        {
            // grab item ids to shuffle
            var itemIds = (await _mongoItems
                .Find(queryFilter)
                .Project(x => x["_id"])
                .ToListAsync()).Select(x => x.AsInt64).ToList();

            #nullable enable
            // Every matching id is loaded into memory and shuffled in place before taking the
            // subset.
            Shuffler.Shuffle<long>(itemIds);

            // grab the first # of items in the list (random since we just randomized the order ;D)
            List<long> subsetItemIds = itemIds
                .Take((int)countAfterTakingSubset)
                .ToList();

            // query to get random subset list of items
            var subsetItemIdsFilter = Builders<BsonDocument>.Filter.In("_id", subsetItemIds);
            // The original filter is kept alongside the id list, so ids that stop matching later
            // are still excluded.
            var subsetQueryFilter = queryFilter & subsetItemIdsFilter;
            return subsetQueryFilter;
        }

    }
}
