/*
 * Follows the same flow as the single history converter but for the list view model. The wrapped
 * item is mapped onto the destination and the history metadata is copied from the record. Then the
 * transaction helper adjusts the result's transaction values using its time stamp.
 */
using AutoMapper;
using Core.Db.Mongo;
using Core.Helpers.Transactions;

namespace Core.Helpers.Automapper
{
    public class ItemHistoryMongoToItemHistoryViewModelListConverter :
        ITypeConverter<ItemHistoryMongo, ItemHistoryViewModelList>
    {
        private readonly IMapper mapper;
        private readonly IItemTransactionHelper itemTransactionHelper;

        public ItemHistoryMongoToItemHistoryViewModelListConverter(
            IMapper mapper,
            IItemTransactionHelper itemTransactionHelper
        )
        {
            this.mapper = mapper;
            this.itemTransactionHelper = itemTransactionHelper;
        }

        public ItemHistoryViewModelList Convert(ItemHistoryMongo source, ItemHistoryViewModelList destination, ResolutionContext context)
        {

            if (destination == null)
            {
                destination = new ItemHistoryViewModelList();
            }

            var result = mapper.Map(source.Item, destination);

            destination.HistoryId = source.HistoryId;
            destination.HistoryUserId = source.HistoryUserId;
            destination.HistoryUserName = source.HistoryUserName;

            destination.TimeStamp = source.TimeStamp;
            destination.HistoryType = source.HistoryType;
            destination.SeqOrgItemHistoryId = source.SeqOrgItemHistoryId;

            // Runs last so that, when the mapper returns the given destination, the time stamp it
            // reads is the history record's value set above and not the item's.
            itemTransactionHelper.ConvertTransactionValues(result, result.TimeStamp);

            return result;
        }
    }
}
