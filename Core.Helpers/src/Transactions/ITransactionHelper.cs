/*
 * Finds an item's latest check-out or disposal, with an optional DateTimeOffset, and fills the
 * matching values into an item list view model.
 */
using Core.Db.Models;
using Core.Db.Mongo;
using System;

namespace Core.Helpers.Transactions
{
    public interface ITransactionHelper
    {
        CheckOutItem GetLatestCheckOut(long itemId, DateTimeOffset? itemHistoryDateTime = null);

        DisposalItem GetLatestDisposal(long itemId, DateTimeOffset? itemHistoryDateTime = null);

        void FillItemCheckOutValues(ItemViewModelList itemVm);

        void FillItemDisposalValues(ItemViewModelList itemVm);
    }
}
