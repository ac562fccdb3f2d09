/*
 * Resolves a saved item search into ids through the ES query builder, after first giving the
 * builder any child nested filters. Configure stores the saved search and client time context and
 * asks the nested filter builder for children built from those same inputs. GetNestedSearchIds
 * hands the children to the query builder and then runs PerformQuery, so Configure must come
 * first. PerformQuery parses the saved JSON parameters, adds the office, from-org and custody-org
 * ids, sets the user on the builder and asks it for the matching ids.
 */
using System.Collections.Generic;
using Core.Db.Models;
using Core.Helpers.Querying.ES;
using Core.Db.Mongo;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.General;

namespace Core.Helpers.Querying.NestedFilters
{
    public class ItemEsNestedFIlter : INestedFilter
    {
        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly IEsQueryBuilder<ItemViewModelList> _itemEsSearch;

        /// <summary>
        /// Children created in Configure from the same saved search and time context; they are
        /// passed to the query builder before each query runs.
        /// </summary>
        private List<INestedFilter> _nestedFilters;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public ItemEsNestedFIlter(INestedFilterBuilder nestedFilterBuilder, IJsonConverter jsonConverter, IEsQueryBuilder<ItemViewModelList> itemEsSearch)
        {
            _nestedFilterBuilder = nestedFilterBuilder;
            _jsonConverter = jsonConverter;
            _itemEsSearch = itemEsSearch;
        }

        public void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset)
        {
            _savedSearch = savedSearch;
            _clientDate = clientDate;
            _clientTz = clientTz;
            _timeZoneOffset = timeZoneOffset;
            _nestedFilters = _nestedFilterBuilder.CreateChildren(savedSearch, clientDate, clientTz, timeZoneOffset);
        }

        public IEnumerable<long> GetNestedSearchIds()
        {
            // Runs before PerformQuery so the children reach the builder ahead of
            // GetNestedFilterIds.
            _itemEsSearch.GenerateNestedFilterData(_nestedFilters);
            return PerformQuery();
        }

        /// <summary>
        /// Public, so it can be called on its own, but then GenerateNestedFilterData is skipped and
        /// the builder keeps whatever it was given before.
        /// </summary>
        public IEnumerable<long> PerformQuery()
        {
            var searchParamsViewModel = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            var offices = _jsonConverter.GetIdsFromStaticFieldList(searchParamsViewModel.Fields, StringConstants.OfficeSelectionName);
            var fromOrgIds = _jsonConverter.GetIdsFromStaticFieldList(searchParamsViewModel.Fields, StringConstants.FromOrgSelectionName, true);
            var custodyOrgIds = _jsonConverter.GetIdsFromStaticFieldList(searchParamsViewModel.Fields, StringConstants.CustodyOrgSelectionName, true);

            var searchViewModel = searchParamsViewModel.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, offices);
            // A null list from the converter becomes an empty one, so the view model never carries
            // a null org id list.
            searchViewModel.FromOrgIds = fromOrgIds ?? new List<long>();
            searchViewModel.CustodyOrgIds = custodyOrgIds ?? new List<long>();

            // The user is set on the builder's own state before the query rather than passed with
            // it, so this call must stay ahead of GetNestedFilterIds.
            _itemEsSearch.SetUserId(_savedSearch.UserId);
            return _itemEsSearch.GetNestedFilterIds(searchViewModel, _savedSearch.OrganizationId);
        }
    }
}
