/*
 * Converts an item Bson document into an ItemHistory by running the shared item conversion first.
 * Then, for items in the In status only, it takes the stored LocationFullPath.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Mongo;
using Core.Helpers.Helpers;
using Core.Helpers.Enums;
using Core.Helpers.Mongo;
using MongoDB.Bson;
using System;

namespace Core.Helpers.Automapper
{
    public class ItemHistoryConverter : ItemViewModelConverterBase, ITypeConverter<BsonDocument, ItemHistory>
    {
        private readonly Func<TrackerContext> dbFactory;

        public ItemHistoryConverter(IMapper mapper,
            IDataCache dataCache,
            IMongoPersonHandler personHelper,
            IItemHistoryHelper itemHistoryhelper,
            Func<TrackerContext> dbFactory
            ) : base(mapper, dataCache, personHelper, itemHistoryhelper, dbFactory)
        {
            this.dbFactory = dbFactory;
        }

        public ItemHistory Convert(BsonDocument source, ItemHistory destination, ResolutionContext context)
        {
            // Built on each call from the context factory, to look up the id of the In status.
            var statusList = new ItemStatusList(dbFactory);
            var result = destination ?? new ItemHistory();

            base.Convert(source, false, result);

            // The path is copied only when the field exists, is not undefined, and StatusId (which
            // must be an Int64) equals In. Otherwise the value left by the base conversion stays.
            if (source.TryGetValue(nameof(result.LocationFullPath), out BsonValue locationFullPath)
                && !locationFullPath.IsBsonUndefined
                && source["StatusId"].AsInt64 == statusList.In)
            {
                result.LocationFullPath = locationFullPath.AsString;
            }

            return result;
        }
    }
}
