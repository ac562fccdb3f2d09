/*
 * Turns a saved search over transfers into the Mongo ids of the transferred items. Configure must
 * run before GetNestedSearchIds, which reads the stored saved search and client time settings. The
 * JSON parameters become a search model, the transfer query builder runs it, and each transfer's
 * linked item ids are mapped from SQL ids to Mongo ids.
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
    public class TransferNestedFilter : INestedFilter {
        private readonly IEfQueryBuilder<Transfer> _transferQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly IItemHelper _itemHelper;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public TransferNestedFilter(IEfQueryBuilder<Transfer> transferQueryBuilder, IJsonConverter jsonConverter, IItemHelper itemHelper) {
            _transferQueryBuilder = transferQueryBuilder;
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
            // The query runs under the organisation and user saved on the search.
            var query = _transferQueryBuilder.CreateQuery(searchModel, _savedSearch.OrganizationId, _savedSearch.UserId, false);

            // A transfer of several items contributes one id per linked item. ToList runs the
            // query before the id mapping.
            var transferItemIds = query.SelectMany(x => x.ItemIds).Select(i => i.ItemId).ToList();
            ids = _itemHelper.GetMongoIdsFromSqlIds(transferItemIds);
            return ids;
        }
    }
}
