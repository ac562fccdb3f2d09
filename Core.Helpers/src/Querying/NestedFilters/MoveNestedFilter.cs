/*
 * Turns a saved search over moves into the Mongo ids of the items those moves touched. Configure
 * must run first, because GetNestedSearchIds reads the stored saved search and client time
 * settings. The saved search's JSON parameters become a search model, the move query builder runs
 * it, and each move's linked item ids are converted from SQL ids to Mongo ids.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.Models;
using Core.Helpers.General;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Core.Helpers.Querying.EF;

namespace Core.Helpers.Querying.NestedFilters {
    public class MoveNestedFilter : INestedFilter {
        private readonly IEfQueryBuilder<Move> _moveQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly IItemHelper _itemHelper;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public MoveNestedFilter(IEfQueryBuilder<Move> moveQueryBuilder, IJsonConverter jsonConverter, IItemHelper itemHelper) {
            _moveQueryBuilder = moveQueryBuilder;
            _jsonConverter = jsonConverter;
            _itemHelper = itemHelper;
        }

        /// <summary>
        /// These values are only stored here and are used later by GetNestedSearchIds.
        /// </summary>
        public void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset) {
            _savedSearch = savedSearch;
            _clientDate = clientDate;
            _clientTz = clientTz;
            _timeZoneOffset = timeZoneOffset;
        }

        public IEnumerable<long> GetNestedSearchIds() {
            var ids = new List<long>();
            var parameters = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            // Ids listed in static fields named by the office selection constant are passed into
            // the search model as dependent items.
            var dependentItems = _jsonConverter.GetIdsFromStaticFieldList(parameters.Fields, StringConstants.OfficeSelectionName, false);
            var searchModel = parameters.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, dependentItems);
            // The query runs with the organisation and user saved on the search, not those of the
            // caller.
            var query = _moveQueryBuilder.CreateQuery(searchModel, _savedSearch.OrganizationId, _savedSearch.UserId, false);

            // Each move can link several items, so a move with three item links contributes three
            // ids. ToList runs the query here.
            var moveItemLinks = query.SelectMany(x => x.ItemIds).Select(i => i.ItemId).ToList();
            ids = _itemHelper.GetMongoIdsFromSqlIds(moveItemLinks);
            return ids;
        }
    }
}
