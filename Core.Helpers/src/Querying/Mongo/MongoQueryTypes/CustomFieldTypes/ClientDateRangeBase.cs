using System;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes
{
    /// <summary>
    /// A date range counted from the client's date in the client's time zone: the start is
    /// inclusive, the end exclusive, as in the Elasticsearch types of the same names.
    /// </summary>
    public abstract class ClientDateRangeBase : CustomMongoQueryTypeBase
    {
        protected readonly IDateTimeHelper _dateTimeHelper;

        protected ClientDateRangeBase(IDateTimeHelper dateTimeHelper)
        {
            _dateTimeHelper = dateTimeHelper;
        }

        public override FilterDefinition<BsonDocument> GetQuery(SearchFormField searchField, SearchViewModel searchVm)
        {
            return InFormUnlessEmpty(searchField, path =>
            {
                // ClientDate must parse as a date, or this throws.
                var clientDate = DateTimeOffset.Parse(searchVm.ClientDate);
                var localDate = _dateTimeHelper.ConvertUTCToLocalDateTime(clientDate.DateTime, searchVm.ClientTz, searchVm.TimezoneOffset);
                var (start, end) = Range(clientDate, localDate);
                return Filter.Gte(path, Utc(start)) & Filter.Lt(path, Utc(end));
            });
        }

        protected abstract (DateTime Start, DateTime End) Range(DateTimeOffset clientDate, DateTimeOffset localDate);
    }
}
