/*
 * Turns a saved check-out search into a list of item ids. The saved search's JSON parameters are
 * parsed into a search model, and that model becomes an EF query over check-outs limited to the
 * search's organization and user. The item ids attached to each matching check-out are collected
 * and mapped through the item helper. Configure must be called first, because GetNestedSearchIds
 * reads the search and time context it stores.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.Models;
using Core.Helpers.Querying.EF;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.General;
using Core.Helpers.Helpers;

namespace Core.Helpers.Querying.NestedFilters
{
    public class CheckOutNestedFilter : INestedFilter
    {
        private readonly IEfQueryBuilder<CheckOut> _checkOutQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly IItemHelper _itemHelper;

        /// <summary>
        /// Assigned only in Configure; until then it is null, and GetNestedSearchIds throws a
        /// NullReferenceException when it reads SearchParameters.
        /// </summary>
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public CheckOutNestedFilter(IEfQueryBuilder<CheckOut> checkOutQueryBuilder, IJsonConverter jsonConverter, IItemHelper itemHelper)
        {
            _checkOutQueryBuilder = checkOutQueryBuilder;
            _jsonConverter = jsonConverter;
            _itemHelper = itemHelper;
        }

        public void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset)
        {
            _savedSearch = savedSearch;
            _clientDate = clientDate;
            _clientTz = clientTz;
            _timeZoneOffset = timeZoneOffset;
        }

        public IEnumerable<long> GetNestedSearchIds()
        {
            //returns resulting list of items
            var results = new List<long>();

            var model = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            // Ids from the static field named by OfficeSelectionName go into ToSearchViewModel
            // together with the client date, zone and offset.
            var offices = _jsonConverter.GetIdsFromStaticFieldList(model.Fields, StringConstants.OfficeSelectionName);
            var filteredQuery = _checkOutQueryBuilder.CreateQuery(model.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, offices), _savedSearch.OrganizationId, _savedSearch.UserId, false);
            // SelectMany flattens the ItemIds of every matching check-out and keeps repeats, so
            // check-outs with items {3, 4} and {4} yield [3, 4, 4].
            var sqlIds = filteredQuery.SelectMany(x => x.ItemIds).Select(i => i.ItemId).ToList();
            // The item helper maps the collected ids, and its result is what the caller receives.
            results = _itemHelper.GetMongoIdsFromSqlIds(sqlIds);
            return results;
        }
    }
}
