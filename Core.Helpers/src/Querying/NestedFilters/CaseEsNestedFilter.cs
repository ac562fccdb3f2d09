/*
 * Resolves a saved case search into a set of ids by running it through the case IEsQueryBuilder,
 * then merging in the ids of every child filter that the nested-filter builder creates for it.
 * Configure stores the saved search and the client date context, and builds the children straight
 * away. It must therefore run before GetNestedSearchIds or PerformQuery, because both read those
 * fields. GetNestedSearchIds recurses down the child tree, and each child runs its own query.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES;

namespace Core.Helpers.Querying.NestedFilters
{
    public class CaseEsNestedFilter : INestedFilter
    {
        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly IEsQueryBuilder<CaseViewModelList> _caseEsSearch;

        private List<INestedFilter> _nestedFilters;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public CaseEsNestedFilter(INestedFilterBuilder nestedFilterBuilder, IJsonConverter jsonConverter, IEsQueryBuilder<CaseViewModelList> caseEsSearch)
        {
            _nestedFilterBuilder = nestedFilterBuilder;
            _jsonConverter = jsonConverter;
            _caseEsSearch = caseEsSearch;
        }

        public void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset)
        {
            _clientDate = clientDate;
            _clientTz = clientTz;
            _timeZoneOffset = timeZoneOffset;
            _savedSearch = savedSearch;
            _nestedFilters = _nestedFilterBuilder.CreateChildren(savedSearch, clientDate, clientTz, timeZoneOffset);
        }

        public IEnumerable<long> GetNestedSearchIds()
        {
            var results = PerformQuery();

            foreach (var nf in _nestedFilters)
            {
                // Union drops duplicates but is deferred. Each child's GetNestedSearchIds runs
                // here in the loop, while the merge itself happens when the caller enumerates the
                // result. For example, own {1,2} and child {2,3} yield 1,2,3.
                results = results.Union(nf.GetNestedSearchIds());
            }

            return results;
        }

        public IEnumerable<long> PerformQuery()
        {
            // SearchParameters holds the saved search as JSON. Office ids and case-officer ids are
            // pulled from its static field list and passed to ToSearchViewModel, together with the
            // stored client date, time zone and offset, before the search runs scoped to the saved
            // search's organization.
            var parameters = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            var officeIds = _jsonConverter.GetIdsFromStaticFieldList(parameters.Fields, StringConstants.OfficeSelectionName);
            var caseOfficerIds = _jsonConverter.GetCaseOfficerIdsFromStaticFieldList(parameters.Fields);

            var searchModel = parameters.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, officeIds, caseOfficerIds);

            return _caseEsSearch.GetNestedFilterIds(searchModel, _savedSearch.OrganizationId);
        }
    }
}
