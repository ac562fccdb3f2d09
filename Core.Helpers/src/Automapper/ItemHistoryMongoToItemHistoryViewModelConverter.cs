/*
 * Builds an item history view model from a stored history record. The mapper maps the wrapped item
 * onto the destination, which is created when none is passed. The history id, user, time stamp,
 * type and sequence id are then copied from the record itself.
 */
using AutoMapper;
using Core.Db.Mongo;

namespace Core.Helpers.Automapper
{
    public class ItemHistoryMongoToItemHistoryViewModelConverter :
        ITypeConverter<ItemHistoryMongo, ItemHistoryViewModel>
    {
        private readonly IMapper mapper;

        public ItemHistoryMongoToItemHistoryViewModelConverter(IMapper mapper)
        {
            this.mapper = mapper;
        }

        public ItemHistoryViewModel Convert(ItemHistoryMongo source, ItemHistoryViewModel destination, ResolutionContext context)
        {

            if (destination == null)
            {
                destination = new ItemHistoryViewModel();
            }

            // Runs first, so any destination property that both the item mapping and the history
            // copy below set ends up with the history value.
            var result = mapper.Map(source.Item, destination);

            destination.HistoryId = source.HistoryId;
            destination.HistoryUserId = source.HistoryUserId;
            destination.HistoryUserName = source.HistoryUserName;

            destination.TimeStamp = source.TimeStamp;
            destination.HistoryType = source.HistoryType;
            destination.SeqOrgItemHistoryId = source.SeqOrgItemHistoryId;

            return result;
        }

    }
}
