using Core.Db.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Dahsboard
{
    /// <summary>
    /// Dashboard widget data counted over the items collection.
    /// </summary>
    public class DashboardWigdetHelper : IDashboardWigdetHelper
    {
        private const int MonthsToPull = 12;
        private readonly IMongoCollection<BsonDocument> _mongoItems;

        public DashboardWigdetHelper(IMongoFactory mongoFactory)
        {
            _mongoItems = mongoFactory.GetCollection<BsonDocument>("items");
        }

        /// <summary>
        /// For the current month and the 11 before it, newest first: items created with the in
        /// status and items disposed with the disposed status. The caller hands in abscissas holding
        /// only its date; each month's start is added to it and each month's name to monthNames,
        /// so the three lists stay aligned. The current month runs up to that date.
        /// </summary>
        public async Task<InAndDisposedItemCounts> ReturnInAndDisposedItemCountsForEachMonth(DateTime firstDayOfMonth, List<DateTimeOffset> abscissas, List<string> monthNames, long orgId, long inStatusId, long disposedStatusId)
        {
            var counts = new InAndDisposedItemCounts
            {
                InItemsCount = new List<long>(),
                DisposedItemsCount = new List<long>()
            };

            for (var month = 1; month <= MonthsToPull; month++)
            {
                abscissas.Add(firstDayOfMonth.AddMonths(1 - month));
                var upper = abscissas[month - 1].UtcDateTime;
                var lower = abscissas[month].UtcDateTime;

                monthNames.Add(lower.ToLocalTime().ToString("MMMM"));

                counts.InItemsCount.Add(await CountItems(orgId, inStatusId, nameof(ItemViewModel.DateCreated), lower, upper));
                counts.DisposedItemsCount.Add(await CountItems(orgId, disposedStatusId, nameof(ItemViewModelList.DisposalDate), lower, upper));
            }

            return counts;
        }

        private async Task<long> CountItems(long orgId, long statusId, string dateField, DateTime from, DateTime before)
        {
            var filter = Builders<BsonDocument>.Filter.Eq(nameof(ItemViewModel.CreatingOrgId), orgId)
                         & Builders<BsonDocument>.Filter.Eq(nameof(ItemViewModel.StatusId), statusId)
                         & Builders<BsonDocument>.Filter.Gte(dateField, from)
                         & Builders<BsonDocument>.Filter.Lt(dateField, before);

            return await _mongoItems.Find(filter).CountDocumentsAsync();
        }
    }
}
