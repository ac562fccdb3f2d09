/*
 * Pairs a transaction with an item search query and an optional amount.
 */
using Core.Helpers.GeneralViewModels;

namespace Core.Helpers.Transactions
{
    public class TransactionByQuery<T>
    {
        public TransactionViewModel<T> Transaction { get; set; }
        public ItemSearchViewModel Query { get; set; }
        public int? QueryAmount { get; set; }
    }
}
