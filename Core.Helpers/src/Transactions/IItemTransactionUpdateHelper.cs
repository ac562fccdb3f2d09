/*
 * Sets history for a list of item ids and returns item list view models; includeSharedItems
 * defaults to false and returnItems to true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Db.Mongo;

namespace Core.Helpers.Transactions
{
    public interface IItemTransactionUpdateHelper
    {
        Task<List<ItemViewModelList>> SetItemHistory(List<long> itemIds, long orgId, long officeId, long userId,
            bool hasAdminAccess, bool includeSharedItems = false, bool returnItems = true);
    }
}
