/*
 * Turns a saved check-in search into a list of item ids. The saved search's JSON parameters are
 * parsed into a search model, and that model becomes an EF query over check-ins scoped to the
 * search's organization and user. The item ids linked to the matching check-ins are then mapped
 * through the item helper. Configure stores the search and the client time context, and it must
 * run before GetNestedSearchIds, which reads them.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.Models;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.General;
using Core.Helpers.Helpers;
using Core.Helpers.Querying.EF;

namespace Core.Helpers.Querying.NestedFilters
{
    public class CheckInNestedFilter : INestedFilter
    {
        private readonly IEfQueryBuilder<CheckIn> _checkInQueryBuilder;
        private readonly IJsonConverter _jsonConverter;

        private readonly IItemHelper _itemHelper;

        /// <summary>
        /// Set only by Configure and null until then, so calling GetNestedSearchIds first throws a
        /// NullReferenceException when the parameters are read.
        /// </summary>
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public CheckInNestedFilter(IEfQueryBuilder<CheckIn> checkInQueryBuilder, IJsonConverter jsonConverter, IItemHelper itemHelper)
        {
            _checkInQueryBuilder = checkInQueryBuilder;
            _jsonConverter = jsonConverter;
            _itemHelper = itemHelper;
        }

        public void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset)
        {
            _clientDate = clientDate;
            _clientTz = clientTz;
            _timeZoneOffset = timeZoneOffset;
            _savedSearch = savedSearch;
        }

        public IEnumerable<long> GetNestedSearchIds()
        {
            //returns resulting list of items
            var results = new List<long>();

            var model = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            // Office ids come from the static field named by OfficeSelectionName and are passed to
            // ToSearchViewModel along with the client date, zone and offset.
            var offices = _jsonConverter.GetIdsFromStaticFieldList(model.Fields, StringConstants.OfficeSelectionName);
            var filteredQuery = _checkInQueryBuilder.CreateQuery(model.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, offices), _savedSearch.OrganizationId, _savedSearch.UserId, false);
            // Flattens each matching check-in's ItemIds into one list and keeps duplicates, so
            // check-ins linked to items {5, 7} and {7} give [5, 7, 7].
            var sqlIds = filteredQuery.SelectMany(x => x.ItemIds).Select(i => i.ItemId).ToList();
            // The list handed back is whatever the item helper maps these ids to.
            results = _itemHelper.GetMongoIdsFromSqlIds(sqlIds);
            return results;
        }

    }
}
