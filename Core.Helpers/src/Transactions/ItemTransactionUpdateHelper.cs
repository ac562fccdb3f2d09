/*
 * Loads items from MongoDB as BSON in parallel chunks, strips deleted form fields from each item,
 * records an update history entry for every loaded item and can map the whole set to list view
 * models. Each chunk runs in its own task with its own item helper, and the tasks share one result
 * list guarded by a lock. The mapping step only starts after every task has finished, so it sees
 * all loaded items.
 */
using AutoMapper;
using Core.Db.Mongo;
using Core.Helpers.Extensions;
using Core.Helpers.Helpers;
using Core.Helpers.Mongo;
using MongoDB.Bson;
using System.Diagnostics;

namespace Core.Helpers.Transactions
{
    public class ItemTransactionUpdateHelper : IItemTransactionUpdateHelper
    {
        private readonly Func<IItemHelper> itemHelperFactory;
        private readonly IMapper mapper;
        private readonly IMongoItemHandler mongoItemHandler;
        private readonly IFormHelper formHelper;

        public ItemTransactionUpdateHelper(Func<IItemHelper> itemHelperFactory, IMapper mapper,
            IMongoItemHandler mongoItemHandler, IFormHelper formHelper)
        {
            this.itemHelperFactory = itemHelperFactory;
            this.mapper = mapper;
            this.mongoItemHandler = mongoItemHandler;
            this.formHelper = formHelper;
        }

        /// <summary>
        /// This Checks items in batches and adds an ItemHistory record for each item
        /// </summary>
        /// <param name="itemIds">Ids of the Items to be returned</param>
        /// <param name="orgId">The orgId of the current users org</param>
        /// <param name="officeId">The officeId of the syncing office</param>
        /// <param name="userId">The id of the current User</param>
        /// <param name="includeSharedItems">Whether to include shared items from other</param>
        public async Task<List<ItemViewModelList>> SetItemHistory(List<long> itemIds, long orgId, long officeId, long userId, bool hasAdminAccess, bool includeSharedItems = false, bool returnItems = true)
        {
            List<Task> taskList = new List<Task>();
            List<BsonDocument> transactionItems = new List<BsonDocument>();

            // Lists over 100 ids pass a size of a quarter of the count, for example 400 ids give
            // 100. Smaller lists pass their own count, for example 80 ids give 80.
            foreach (List<long> itemIdsSplit in itemIds.Split(itemIds.Count > 100 ? itemIds.Count / 4 : itemIds.Count))
            {
                taskList.Add(Task.Run(async () =>
                {
                    var swLocal = Stopwatch.StartNew();

                    // A new helper is created inside each task rather than sharing one across the
                    // parallel work.
                    var itemHelper = itemHelperFactory();

                    // With shared items included, the filter also obtains resources shared from
                    // other organizations; otherwise only the caller's organization is searched.
                    List<BsonDocument> itemsList = await mongoItemHandler.GetItemsBsonByIds(itemIdsSplit.ToArray(), orgId, includeSharedItems ? OrgFilterType.ObtainSharedResources : OrgFilterType.IncludeOrganization);

                    foreach (BsonDocument item in itemsList)
                    {
                        BsonArray formsArray = item["FormData"].AsBsonArray;
                        if (formsArray.Any())
                        {
                            // Shared items may come from another organization, so their fields are
                            // checked against the item's CreatingOrgId instead of the caller's
                            // orgId. Items with an empty FormData array are skipped.
                            await formHelper.RemoveDeletedFields(formsArray, includeSharedItems ? item["CreatingOrgId"].AsInt64 : orgId);
                        }
                    }

                    // Several tasks append at once and List is not thread-safe, so each append
                    // happens under the lock.
                    lock (transactionItems)
                    {
                        transactionItems.AddRange(itemsList);
                    }

                    Debug.WriteLine($"GetItemsBson: {swLocal.ElapsedMilliseconds} ms");
                    swLocal.Restart();

                    // Every item in the chunk gets an Update history entry attributed to userId.
                    await itemHelper.AddItemHistoryForMultipleBsonItems(itemsList, userId, HistoryType.Update, orgId);

                    swLocal.Stop();

                    Debug.WriteLine($"Add Item History: {swLocal.ElapsedMilliseconds} ms");

                }));

            }

            // Waits for all chunks so the shared list is complete; an exception in any task is
            // rethrown here.
            await Task.WhenAll(taskList);

            var sw = Stopwatch.StartNew();

            //Prepare the items to be returned then automap them
            if (returnItems)
            {
                // The list order follows the order in which the tasks finished, not the order of
                // itemIds.
                var itemViewModelList = await mapper.AutoMapItems<BsonDocument, ItemViewModelList>(transactionItems, false, 4);

                sw.Stop();
                Debug.WriteLine($"Automapper: {sw.ElapsedMilliseconds} ms");

                return itemViewModelList;
            }
            else
            {
                // Callers that only need the history written get null instead of a mapped list.
                return null;
            }
        }
    }
}
