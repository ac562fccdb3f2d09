/*
 * Computes dashboard chart data for an organization, optionally narrowed to one submitting user,
 * and stores it as camel-case JSON in a DashboardGraphDatum row keyed by graph type, organization
 * and user. Item counts come from the Mongo "items" collection, filtered by office, category,
 * status, submitter or creation date. Statuses, categories and offices are read through the
 * relational context. The category and status charts keep at most six slices, folding the rest
 * into "Everything Else", and the monthly lists are reversed before storing. Every Process method
 * that stores data does so through AddUpdateData.
 */
using Core.Db;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Charts;
using Core.Helpers.Dahsboard;
using Core.Helpers.General;
using Microsoft.EntityFrameworkCore;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Graphs
{
    public class GraphHelper : IGraphHelper
    {
        private readonly IMongoFactory _mongoFactory;
        private readonly IDateTimeHelper _dateTimeHelper;
        private readonly IDashboardWigdetHelper _dashboardsHelper;
        /// <summary>
        /// Label for the slice that sums every category or status beyond the five largest.
        /// </summary>
        private const string OthersTitle = "Everything Else";
        /// <summary>
        /// Each use opens a new context in a using scope, so no context outlives a method call.
        /// </summary>
        private readonly Func<TrackerContext> _dbFactory;
        private readonly IPropUtils _propUtils;
        private readonly IChartsHelper _chartsHelper;
        private readonly IJsonConverter _jsonConverter;

        public GraphHelper(IMongoFactory mongoFactory,
            Func<TrackerContext> dbFactory,
            IDashboardWigdetHelper dashboardsHelper,
            IDateTimeHelper dateTimeHelper,
            IPropUtils propUtils,
            IChartsHelper chartsHelper,
            IJsonConverter jsonConverter)
        {
            _mongoFactory = mongoFactory;
            _dbFactory = dbFactory;
            _dashboardsHelper = dashboardsHelper;
            _dateTimeHelper = dateTimeHelper;
            _propUtils = propUtils;
            _chartsHelper = chartsHelper;
            _jsonConverter = jsonConverter;
        }

        /// <summary>
        /// Upserts the chart JSON: every row matching type, organization and user gets its Data
        /// replaced, or a new row is added when none match; a null userId marks the
        /// organization-wide row for that graph.
        /// </summary>
        private async Task AddUpdateData(GraphType graphType, long orgId, long? userId, string dataString)
        {
            using var db = _dbFactory();

            var dbData = await db.DashboardGraphData
                .Where(x => x.Type == graphType
                            && x.OrganizationId == orgId
                            && x.UserId == userId)
                .ToListAsync();

            if (dbData != null
                && dbData.Count > 0)
            {
                foreach (var dbItem in dbData)
                {
                    dbItem.Data = dataString;
                    db.Entry(dbItem).State = EntityState.Modified;
                }
            }
            else
            {
                var newDatum = new DashboardGraphDatum
                {
                    Type = graphType,
                    OrganizationId = orgId,
                    Data = dataString,
                    UserId = userId,
                };

                db.Entry(newDatum).State = EntityState.Added;
            }

            await db.SaveChangesAsync();

            // Recounts after saving; if two rows already matched, both were updated and saved
            // before this check throws, so the exception does not undo the write.
            var countAfter = await db.DashboardGraphData
                .Where(x => x.Type == graphType
                            && x.OrganizationId == orgId
                            && x.UserId == userId)
                .CountAsync();

            if (countAfter > 1)
            {
                throw new Exception("Duplicates found after adding");
            }
        }

        public async Task ProcessCheckedInAndDisposedItems(long orgId, DateTime date, string clientTimeZone)
        {
            if (orgId > 0)
            {
                using var db = _dbFactory();
                // Both statuses are looked up by name; if either is missing the method stores
                // nothing.
                var checkedIn = db.Statuses.FirstOrDefault(s => s.Name == "Checked In");
                var disposed = db.Statuses.FirstOrDefault(s => s.Name == "Disposed");

                if (checkedIn != null && disposed != null)
                {
                    var monthNames = new List<string>();
                    var abscissas = new List<DateTimeOffset>();

                    TimeZoneInfo? timeZone = _dateTimeHelper.ConvertClientTimeZone(clientTimeZone);
                    // Offset 0 is the fallback, so with an unknown zone id the date is used
                    // unchanged.
                    var clientToday = _dateTimeHelper.ConvertUTCToLocalDateTime(date, clientTimeZone, 0);
                    var firstDayOfMonth = _dateTimeHelper.FirstDayOfMonth(clientToday);

                    // abscissas is seeded with the raw date and passed, with the empty monthNames
                    // list, to the dashboard helper; the returned counts and monthNames are then
                    // reversed in place.
                    abscissas.Add(date);
                    var itemCounts = await _dashboardsHelper.ReturnInAndDisposedItemCountsForEachMonth(firstDayOfMonth, abscissas, monthNames, orgId, checkedIn.Id,
                        disposed.Id);

                    itemCounts.InItemsCount.Reverse();
                    itemCounts.DisposedItemsCount.Reverse();
                    monthNames.Reverse();

                    var dataString = _jsonConverter.SerializeObjectAsCamelCase(new
                    {
                        ItemsChartLabels = itemCounts.InItemsCount,
                        DisposedItemsChartLabels = itemCounts.DisposedItemsCount,
                        ItemsChartMonthNames = monthNames,
                    });

                    await AddUpdateData(GraphType.CheckedInAndDisposedItems, orgId, null, dataString);
                }
            }
        }

        public async Task ProcessNewItems(long orgId, long userId, DateTime clientDate, string clientTimeZone)
        {
            // Nothing is stored unless both ids are positive.
            if (orgId > 0 && userId > 0)
            {
                var newItemsCount = new List<long>();
                var monthNames = new List<string>();

                var abscissas = new List<DateTimeOffset>();
                TimeZoneInfo? timeZone = _dateTimeHelper.ConvertClientTimeZone(clientTimeZone);
                // An unspecified or local clientDate is cast using the server's local offset
                // before being converted to the client zone.
                var clientToday = TimeZoneInfo.ConvertTime((DateTimeOffset)clientDate, timeZone);

                // abscissas[0] is now and each later element is the first of an earlier month, so
                // window i runs from abscissas[i] up to abscissas[i-1]; the first window covers
                // the current month to date.
                abscissas.Add(clientToday);

                // Midnight on the first of the month at the client's offset.
                var firstDayOfMonth = new DateTimeOffset(clientToday.DateTime.Year, clientToday.Month, 1, 0, 0, 0, clientToday.Offset);
                // A positive offset puts the local month start on the previous UTC day: 00:00 on
                // the 1st at +02:00 is 22:00 UTC on the prior month's last day, whose Day exceeds
                // 1.
                var isPlusTZ = firstDayOfMonth.ToUniversalTime().Day > 1;
                const int monthsToPull = 12;

                for (var month = 1; month <= monthsToPull; month++)
                {
                    abscissas.Add(firstDayOfMonth.AddMonths(1 - month));

                    // The boundaries are converted to UTC using their own client offset.
                    var lessThan = abscissas.ElementAt(month - 1).UtcDateTime;
                    var greaterThan = abscissas.ElementAt(month).UtcDateTime;

                    if (isPlusTZ)
                    {
                        // With a positive offset, greaterThan falls in the prior UTC month, so one
                        // month is added back to name the client's month; names use the current
                        // culture.
                        monthNames.Add(greaterThan.AddMonths(1).ToString("MMMM"));
                    }
                    else
                    {
                        monthNames.Add(greaterThan.ToString("MMMM"));
                    }

                    // Counts items from this organization submitted by this user whose DateCreated
                    // lies in [greaterThan, lessThan).
                    var filter = Builders<BsonDocument>.Filter.Eq(_propUtils.GetPropertyName<ItemViewModel>(i => i.CreatingOrgId), orgId)
                                 & Builders<BsonDocument>.Filter.Eq(_propUtils.GetPropertyName<ItemViewModel>(i => i.SubmittedById), userId)
                                 & Builders<BsonDocument>.Filter.Lt(_propUtils.GetPropertyName<ItemViewModel>(i => i.DateCreated), lessThan)
                                 & Builders<BsonDocument>.Filter.Gte(_propUtils.GetPropertyName<ItemViewModel>(i => i.DateCreated), greaterThan);

                    var itemsCount = await _mongoFactory
                        .GetCollection<BsonDocument>("items")
                        .Find(filter)
                        .CountDocumentsAsync();

                    newItemsCount.Add(itemsCount);
                }

                // Counts and names were gathered newest first; reversing lists the twelve months
                // oldest first.
                newItemsCount.Reverse();
                monthNames.Reverse();

                var dataString = _jsonConverter.SerializeObjectAsCamelCase(new
                {
                    NewItemsCount = newItemsCount,
                    MonthNames = monthNames,
                });

                await AddUpdateData(GraphType.NewItems, orgId, userId, dataString);
            }
        }

        public async Task ProcessItemsByCategory(long orgId, long? userId)
        {
            if (orgId > 0)
            {
                using var db = _dbFactory();
                var categories = db.Categories;
                // officesIds is materialized as an array; if the organization has no office,
                // nothing is stored.
                var officesIds = db.Offices.Where(o => o.OrganizationId == orgId).Select(o => o.Id).ToArray();

                if (categories != null && officesIds.Any())
                {
                    var itemsByChart = new List<ItemsByCategory>(); //value, label, color
                    long itemsTotal = 0;
                    var numberOfCategories = categories.Count();
                    // Count runs its own query to size the arrays of pending tasks and results.
                    var pendingCallsForItemCountPerCatArray = new Task<long>[numberOfCategories];
                    var itemCountPerCatArray = new long[numberOfCategories];
                    var numberOfCatBeingIterated = 0;

                    foreach (var category in categories)
                    {
                        var filter = Builders<BsonDocument>.Filter.In(field: "CurrentOfficeId", values: officesIds)
                                     & Builders<BsonDocument>.Filter.Eq(field: "CategoryId", value: category.Id);

                        if (userId.HasValue)
                        {
                            filter &= Builders<BsonDocument>.Filter.Eq(field: "SubmittedById", value: userId.Value);
                        }

                        // Count queries start without being awaited, so the Mongo requests for all
                        // categories are in flight together.
                        pendingCallsForItemCountPerCatArray[numberOfCatBeingIterated] = _mongoFactory
                            .GetCollection<BsonDocument>("items")
                            .Find(filter)
                            .CountDocumentsAsync();

                        numberOfCatBeingIterated++;
                    }

                    numberOfCatBeingIterated = 0;

                    // Enumerates categories again and pairs each with the task at the same
                    // position; zero counts get no slice.
                    foreach (var category in categories)
                    {
                        itemCountPerCatArray[numberOfCatBeingIterated] = await pendingCallsForItemCountPerCatArray[numberOfCatBeingIterated];
                        if (itemCountPerCatArray[numberOfCatBeingIterated] > 0)
                        {
                            itemsByChart.Add(new ItemsByCategory
                            {
                                Value = itemCountPerCatArray[numberOfCatBeingIterated],
                                Label = category.Name
                            });
                            // itemsTotal sums every non-zero category, including those later
                            // folded into Everything Else.
                            itemsTotal += itemCountPerCatArray[numberOfCatBeingIterated];
                        }

                        numberOfCatBeingIterated++;
                    }

                    const int maxNumOfCategoriesShown = 6;
                    // Example: with 8 non-empty categories, the 5 largest are kept and the other 3
                    // are summed into one Everything Else slice, giving 6; with 6 or fewer nothing
                    // is folded.
                    if (itemsByChart.Count > maxNumOfCategoriesShown)
                    {
                        var top5CategoriesItems = new List<ItemsByCategory>();
                        itemsByChart = itemsByChart.OrderByDescending(i => i.Value).ToList();
                        const int numberOfItemsBeforeOthers = maxNumOfCategoriesShown - 1; //5 + "Everything Else" category makes 6 total.
                        for (var i = 0; i < numberOfItemsBeforeOthers; i++)
                        {
                            // Taking element 0 of the descending list and removing it moves the
                            // current largest each time.
                            top5CategoriesItems.Add(itemsByChart.ElementAt(0));
                            itemsByChart.RemoveAt(0);
                        }

                        var others = new ItemsByCategory
                        {
                            Value = itemsByChart.Sum(i => i.Value),
                            Label = OthersTitle
                        };
                        top5CategoriesItems.Add(others);
                        itemsByChart = top5CategoriesItems;
                    }

                    // SetColors receives the final list, including any Everything Else slice.
                    _chartsHelper.SetColors(itemsByChart);

                    var dataString = _jsonConverter.SerializeObjectAsCamelCase(new
                    {
                        ItemsChartLabels = itemsByChart,
                        ItemsChartTotal = itemsTotal
                    });

                    await AddUpdateData(GraphType.ItemsByCategory, orgId, userId, dataString);
                }
            }
        }

        public async Task ProcessItemsByStatus(long orgId, long? userId)
        {
            if (orgId > 0)
            {
                using var db = _dbFactory();

                var statuses = await db.Statuses.ToListAsync();
                // Unlike the category chart, officesIds is left as a query rather than an array.
                var officesIds = db.Offices.Where(o => o.OrganizationId == orgId).Select(o => o.Id);

                if (statuses != null && officesIds.Any())
                {
                    var itemsByChart = new List<ItemsByCategory>();
                    long itemsTotal = 0;

                    // Unlike the category chart, each status count is awaited before the next
                    // query starts, and field names come from ItemViewModel through _propUtils.
                    foreach (var status in statuses)
                    {
                        var filter = Builders<BsonDocument>.Filter.In(_propUtils.GetPropertyName<ItemViewModel>(i => i.CurrentOfficeId), officesIds) &
                                     Builders<BsonDocument>.Filter.Eq(_propUtils.GetPropertyName<ItemViewModel>(i => i.StatusId), status.Id);
                        if (userId.HasValue) filter &= Builders<BsonDocument>.Filter.Eq(_propUtils.GetPropertyName<ItemViewModel>(i => i.SubmittedById), userId.Value);

                        var itemsCount = await _mongoFactory
                            .GetCollection<BsonDocument>("items")
                            .Find(filter)
                            .CountDocumentsAsync();

                        if (itemsCount > 0)
                        {
                            itemsByChart.Add(new ItemsByCategory {Value = itemsCount, Label = status.Name});
                            itemsTotal += itemsCount;
                        }
                    }

                    const int maxNumOfCategoriesShown = 6;
                    // Same folding as the category chart: above six non-empty statuses, the five
                    // largest stay and the rest sum into Everything Else.
                    if (itemsByChart.Count > maxNumOfCategoriesShown)
                    {
                        var top5CategoriesItems = new List<ItemsByCategory>();
                        itemsByChart = itemsByChart.OrderByDescending(i => i.Value).ToList();

                        const int numberOfItemsBeforeOthers = maxNumOfCategoriesShown - 1; //5 + "Everything Else" category makes 6 total.
                        for (var i = 0; i < numberOfItemsBeforeOthers; i++)
                        {
                            top5CategoriesItems.Add(itemsByChart.ElementAt(0));
                            itemsByChart.RemoveAt(0);
                        }

                        var others = new ItemsByCategory
                        {
                            Value = itemsByChart.Sum(i => i.Value),
                            Label = OthersTitle
                        };
                        top5CategoriesItems.Add(others);
                        itemsByChart = top5CategoriesItems;
                    }

                    _chartsHelper.SetColors(itemsByChart);

                    var dataString = _jsonConverter.SerializeObjectAsCamelCase(new
                    {
                        ItemsChartLabels = itemsByChart,
                        ItemsChartTotal = itemsTotal
                    });

                    // Stored under ItemsByStatus; a null userId writes the organization-wide row.
                    await AddUpdateData(GraphType.ItemsByStatus, orgId, userId, dataString);
                }
            }
        }
    }
}
