/*
 * Item history row for lists. It adds the checkout, disposal and witness fields, the same set
 * ItemViewModelList declares, and both classes implement IItemVMTransactionsInfo.
 */
using Core.Db.Models;
using System;

namespace Core.Db.Mongo
{
    public class ItemHistoryViewModelList: ItemHistoryViewModel, IItemVMTransactionsInfo
    {
        public string CheckoutReason { get; set; }
        public DateTime? CheckoutDate { get; set; }
        public string CheckoutTo { get; set; }

        public string DisposalMethod { get; set; }
        public DateTime? DisposalDate { get; set; }
        public DateTime? DisposalActualDisposedDate { get; set; }
        public string DisposedBy { get; set; }
        public string DisposalUser { get; set; }
        public string DisposalNotes { get; set; }

        public string Witness { get; set; }
    }
}
