/*
 * Finds the latest checkout or disposal for an item in the relational database and copies its
 * details onto a list view model. Each lookup opens and disposes its own context and reads with no
 * tracking. The item's link rows are loaded together with the related reason or method and the
 * acting user. A lookup can return the current record or the latest one created at or before a
 * given history time.
 */
using Core.Db.Models;
using Core.Db;
using Core.Db.Mongo;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace Core.Helpers.Transactions
{
    public class TransactionHelper : ITransactionHelper
    {
        private readonly Func<TrackerContext> _dbFactory;
        private readonly IMongoFactory mongoFactory;

        public TransactionHelper(Func<TrackerContext> dbFactory, IMongoFactory mongoFactory)
        {
            _dbFactory = dbFactory;
            this.mongoFactory = mongoFactory;
        }

        /// <summary>
        /// Fills the fields of a viewmodel with the latest checkout data for that item
        /// </summary>
        /// <param name="itemId">the item to get the checkout info from</param>
        public CheckOutItem GetLatestCheckOut(long itemId,DateTimeOffset? itemHistoryDateTime = null)
        {
            using (TrackerContext _db = _dbFactory())
            {
                // SingleOrDefault throws if more than one ItemIds row matches the item id, and
                // returns null if none does.
                var item = _db.ItemIds.AsNoTracking().Include(i => i.CheckOuts).ThenInclude(ci => ci.CheckOut).ThenInclude(c => c.Reason)
                    .Include(i => i.CheckOuts).ThenInclude(ci => ci.CheckOut).ThenInclude(c => c.CheckedOutBy)
                    .SingleOrDefault(i => i.Item_Id == itemId);

                // Returns null when the item is missing or has no checkouts.
                if (item != null && item.CheckOuts.Count > 0)
                {
                    ////Get the most current checkout
                    if (itemHistoryDateTime != null)
                    {
                        // Only checkouts created at or before the time count, and the highest Id
                        // among them wins. For example, checkouts 3 and 7 created before the time
                        // and 9 after it give 7.
                        var checkoutData = item.CheckOuts.Select(x => x.CheckOut).Where(x => x.CreateDateTime<= itemHistoryDateTime).OrderByDescending(x => x.Id).FirstOrDefault();

                        if (checkoutData == null)
                        {
                            return null;
                        }

                        // The historical case builds a new wrapper around the checkout instead of
                        // returning the stored link row.
                        return new CheckOutItem()
                        {
                            CheckOutId = checkoutData.Id,
                            CheckOut = checkoutData,
                        };
                    }
                    else
                    {
                        // Without a time, the link row with the highest CheckOutId is taken as the
                        // current checkout.
                        return  item.CheckOuts.OrderByDescending(x => x.CheckOutId).First();
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public void FillItemCheckOutValues(ItemViewModelList itemVm)
        {
            // Always uses the current checkout; no history time is passed.
            var checkOutItem = GetLatestCheckOut(itemVm.Id);
            if (checkOutItem != null)
            {
                itemVm.CheckoutReason = checkOutItem.CheckOut.Reason.Name;
                // Date is converted to a UTC DateTime for the view model.
                itemVm.CheckoutDate = checkOutItem.CheckOut.Date.UtcDateTime;
                itemVm.CheckoutTo = checkOutItem.CheckOut.TakenByName;
                itemVm.CheckoutNotes = checkOutItem.CheckOut.Notes;
                itemVm.CheckoutExpectedReturnDate = checkOutItem.CheckOut.ExpectedReturnDate;
            }
        }

        public DisposalItem GetLatestDisposal(long itemId, DateTimeOffset? itemHistoryDateTime = null)
        {
            using (TrackerContext _db = _dbFactory())
            {
                // Loads the disposal link rows together with each disposal's method and the
                // disposing user, like the checkout lookup.
                var item = _db.ItemIds.AsNoTracking().Include(i => i.Disposals).ThenInclude(di => di.Disposal).ThenInclude(d => d.Method)
                    .Include(i => i.Disposals).ThenInclude(di => di.Disposal).ThenInclude(d => d.DisposedBy)
                    .SingleOrDefault(i => i.Item_Id == itemId);

                if (item != null && item.Disposals.Count > 0)
                {
                    if (itemHistoryDateTime != null)
                    {
                        // Uses the same rule as checkouts: the highest disposal Id created at or
                        // before the time, or null if there is none.
                        var disposalData = item.Disposals.Select(x => x.Disposal).Where(x => x.CreateDateTime <= itemHistoryDateTime).OrderByDescending(x => x.Id).FirstOrDefault();

                        if (disposalData == null)
                        {
                            return null;
                        }

                        return new DisposalItem()
                        {
                            DisposalId = disposalData.Id,
                            Disposal = disposalData,
                        };
                    }
                    else
                    {
                        //Get the most current disposal
                        return item.Disposals.OrderByDescending(i => i.DisposalId).First();
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        public void FillItemDisposalValues(ItemViewModelList itemVm)
        {
            var disposalItem = GetLatestDisposal(itemVm.Id);
            if (disposalItem != null)
            {
                itemVm.DisposalMethod = disposalItem.Disposal.Method.Name;
                itemVm.DisposalDate = disposalItem.Disposal.Date.UtcDateTime;
                // An ActualDisposedDate that was never set stays null on the view model.
                itemVm.DisposalActualDisposedDate = disposalItem.Disposal.ActualDisposedDate?.UtcDateTime;
                itemVm.DisposedBy = disposalItem.Disposal.DisposedBy.Name;
                itemVm.DisposalNotes = disposalItem.Disposal.Notes;
            }
        }
    }
}
