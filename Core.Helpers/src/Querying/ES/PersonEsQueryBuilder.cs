/*
 * Builds Elasticsearch queries against the people index and turns the hits into Mongo person list
 * rows. Each search entry point first stores the model and adds the organization filter, then
 * looks up the organization's hidden person fields. It then hands off to the matching base-class
 * overload and maps the returned documents with AutoMapper, returning them with the total hit
 * count. Typeahead sends one multi-search with two sub-searches: people linked to a user and
 * people who are not. Both are scoped to the organization, either as owner or as an external
 * organization, and optionally to active records only. Barcode searches are rejected for people.
 */
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Helpers.Automapper;
using Core.Helpers.Extensions;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.ESQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using Nest;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Helpers.Querying.ES
{
    /// <summary>
    /// Specializes the generic query builder so that raw hits are PersonViewModelES documents and
    /// results are Core.Db.Mongo.PersonViewModelList rows; the typeahead methods below are added on
    /// top of the inherited search pipeline.
    /// </summary>
    public class PersonEsQueryBuilder : EsQueryBuilderBase<PersonViewModelES, Core.Db.Mongo.PersonViewModelList>, IPersonTypeaheadQuery
    {
        private readonly IOrganizationFieldsSettingsHelper _organizationFieldsSettingsHelper;
        private readonly IPropUtils _propUtils;
        private readonly IMapper _mapper;

        /// <summary>
        /// Passes esConfig.PeopleIndex to the base constructor, so every request built through the
        /// inherited helpers targets the people index.
        /// </summary>
        public PersonEsQueryBuilder(IElasticSearchConfig esConfig, IDataCache dataCache, IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper,
            IPropUtils propUtils, IJsonConverter jsonConverter, IMapper mapper, INestedFilterBuilder nestedFilterBuilder, IESQueryTypesBuilder eSQueryTypesBuilder, IGetSortFieldHandler<PersonViewModelES> sortHandler) :
            base(esConfig, dataCache, jsonConverter, nestedFilterBuilder, eSQueryTypesBuilder, sortHandler, esConfig.PeopleIndex)
        {
            _organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
            _propUtils = propUtils;
            _mapper = mapper;
        }

        /// <summary>
        /// Adds the selected organization against both OrganizationId and ExternalOrganizationIds
        /// through AddTermOrQuery, so people owned by or shared with that organization can match;
        /// an id of 0 or less adds no organization filter at all.
        /// </summary>
        protected override void InitialFilterDefinition(long selectedOrgId)
        {
            if (selectedOrgId > 0)
            {
                AddTermOrQuery(_propUtils.GetPropertyName<PersonViewModelES>(x => x.OrganizationId), selectedOrgId);
                AddTermOrQuery(_propUtils.GetPropertyName<PersonViewModelES>(x => x.ExternalOrganizationIds), selectedOrgId);
            }
        }

        /// <summary>
        /// Static, so one logger is shared by every instance and every thread; assigning it affects
        /// all person searches.
        /// </summary>
        public static Action<string> Logger { get; set; }

        /// <summary>
        /// Timing output is dropped silently while Logger is null.
        /// </summary>
        private void Log(string str)
        {
            if (Logger != null)
                Logger(str);
        }
        /// <summary>
        /// Order matters: _model and the organization filter must be set before the base
        /// PerformSearch(model, hiddenFields) overload runs, because that overload builds the
        /// request from the builder's accumulated state. Elapsed times are logged for filter setup,
        /// the search and the mapping step separately.
        /// </summary>
        public override Tuple<List<Core.Db.Mongo.PersonViewModelList>, long> PerformSearch(SearchViewModel model, long orgId)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Hidden fields are looked up per organization so the base search can leave them out
            // of the returned source.
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Person, orgId);

            _model = model;
            InitialFilterDefinition(orgId);
            Log($"_____ Person Initial: {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();
            var response = PerformSearch(model, hiddenFields);
            Log($"_____ Perform Person Search : {stopWatch.ElapsedMilliseconds} ms");

            stopWatch.Restart();
            // Each document is mapped one at a time on the calling thread; the async variant uses
            // the AutoMap extension instead.
            List<Core.Db.Mongo.PersonViewModelList> docs = response.Documents.Select(i => _mapper.Map<Core.Db.Mongo.PersonViewModelList>(i)).ToList();
            Log($"_____ Automapper - people : {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();
            return Tuple.Create(docs, response.Total);
        }
        /// <summary>
        /// Same sequence as PerformSearch, but awaits the base async search and maps through the
        /// AutoMap extension over the materialized document list.
        /// </summary>
        public override async Task<Tuple<List<Core.Db.Mongo.PersonViewModelList>, long>> PerformSearchAsync(SearchViewModel model, long orgId)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Person, orgId);

            _model = model;
            InitialFilterDefinition(orgId);
            Log($"_____ Person Initial: {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();
            var response = await PerformSearchAsync(model, hiddenFields);
            Log($"_____ Perform Person Search : {stopWatch.ElapsedMilliseconds} ms");

            stopWatch.Restart();
            var docs = await _mapper.AutoMap<PersonViewModelES, Core.Db.Mongo.PersonViewModelList>(response.Documents.ToList(), 4);
            Log($"_____ Automapper - people : {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();
            return Tuple.Create(docs, response.Total);
        }

        /// <summary>
        /// Every search string is lowercased and tested against twelve person fields plus the
        /// organization's form fields. Each string contributes one inner list of alternatives, and
        /// the base PerformSearchGlobal combines the outer list. Results are paged by pageNumber
        /// and pageSize and ordered by orderBy and orderByAsc.
        /// </summary>
        public override async Task<Tuple<List<Core.Db.Mongo.PersonViewModelList>, long>> PerformSearchGlobal(string[] searchStrings, long orgId, List<long> officeIds, TrackerContext db,
            int pageNumber, int pageSize, string orderBy, bool orderByAsc)
        {
            List<List<QueryContainer>> paramList = new List<List<QueryContainer>>();
            // Checkbox form ids are resolved once for all search strings, before the loop, and
            // reused by every GetFormFieldsForGlobalSearch call.
            var checkBoxFormIds = await GetSearchCheckBoxFormIds(searchStrings, orgId, ModelType.Users, db);

            // Lowercasing matches the *LC fields, which hold lowercase copies; MobilePhone,
            // OtherPhone, Email, Race and Gender are searched with the same lowercased text.
            foreach (var searchString in searchStrings.Select(x => x.ToLower()))
            {
                List<QueryContainer> searchStringQueries = new List<QueryContainer>
                {
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.BusinessNameLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.NameLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.FirstNameLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.MiddleNameLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.LastNameLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.AliasLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.DriverLicenceLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.MobilePhone), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.OtherPhone), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.Email), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.Race), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<PersonViewModelES>(x => x.Gender), searchString),

                    await GetFormFieldsForGlobalSearch(db, orgId, searchString, ModelType.Users, checkBoxFormIds)
                };

                paramList.Add(searchStringQueries);
            }
            // Unlike InitialFilterDefinition, global search restricts only on OrganizationId, so
            // people reachable solely through ExternalOrganizationIds are not included.
            AddTermQuery(_propUtils.GetPropertyName<PersonViewModelES>(x => x.OrganizationId), orgId);
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Person, orgId);
            var response = await PerformSearchGlobal(orderBy, orderByAsc, paramList, hiddenFields, pageNumber, pageSize);
            List<Core.Db.Mongo.PersonViewModelList> docs = response.Documents.Select(i => _mapper.Map<Core.Db.Mongo.PersonViewModelList>(i)).ToList();
            return new Tuple<List<Core.Db.Mongo.PersonViewModelList>, long>(docs, response.Total);
        }

        /// <summary>
        /// Runs the organization filter and then the base scroll search; the third tuple item is
        /// the scroll id the caller needs to fetch the next page.
        /// </summary>
        public override async Task<Tuple<List<Core.Db.Mongo.PersonViewModelList>, long, string>> PerformSearchScroll(SearchViewModel model, long orgId)
        {
            _model = model;
            InitialFilterDefinition(orgId);
            var response = await PerformSearchScroll(model);
            List<Core.Db.Mongo.PersonViewModelList> docs = response.Documents.Select(i => _mapper.Map<Core.Db.Mongo.PersonViewModelList>(i)).ToList();

            return new Tuple<List<Core.Db.Mongo.PersonViewModelList>, long, string>(docs, response.Total, response.ScrollId);
        }

        /// <summary>
        /// Both sub-searches go out in one MultiSearch call. Users come first in the result, then
        /// non-users, with Union dropping any document that equals one already yielded. Each half
        /// can return resultsCountLimit + 1 documents, so the default of 20 allows up to 42
        /// combined.
        /// </summary>
        public async Task<IEnumerable<PersonViewModelES>> PerformTypeaheadSearch(string firstName, string lastName, string busName, long orgId, bool searchInactive, int resultsCountLimit = 20)
        {
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Person, orgId);
            var searchRequest = GetPeopleTypeaheadSearchRequest(orgId, firstName, lastName, busName, searchInactive, hiddenFields, resultsCountLimit);
            var result = _client.MultiSearch(searchRequest);

            // The keys "users" and "notUsers" must match the Operations dictionary keys built in
            // GetPeopleTypeaheadSearchRequest; renaming one side breaks the lookup.
            var users = result.GetResponse<PersonViewModelES>("users");
            var notUsers = result.GetResponse<PersonViewModelES>("notUsers");

            return users.Documents.Union(notUsers.Documents);
        }
        /// <summary>
        /// Both sub-queries share the organization/active filter and the same name matching; they
        /// differ only in the UserId condition. busName is used only when the search is treated as
        /// a single term.
        /// </summary>
        private MultiSearchRequest GetPeopleTypeaheadSearchRequest(long orgId, string firstName, string lastName, string busName, bool searchInactive, IEnumerable<string> hiddenFields = null, int resultsCountLimit = 20)
        {
            QueryBase queryBase = null;
            QueryBase usersQuery = null;
            QueryBase notUsersQuery = null;

            // Built once and reused in both branches; NEST's && and || operators combine these
            // query objects into bool queries.
            var orgTermsQuery = GetOrganizationTermsQueryBase(orgId, searchInactive);

            // All of the prefix matches below use firstName as their text, except
            // businessNameMatch, which uses busName, and the lastName match in the split branch.
            var aliasLcQuery = new MatchPhrasePrefixQuery
            {
                Field = "AliasLC",
                Query = firstName
            };

            var emailQuery = new MatchPhrasePrefixQuery
            {
                Field = "Email",
                Query = firstName
            };

            var businessFirstNameMatch = new MatchPhrasePrefixQuery
            {
                Field = "BusinessNameLC",
                Query = firstName
            };

            var businessNameMatch = new MatchPhrasePrefixQuery
            {
                Field = "BusinessNameLC",
                Query = busName
            };

            var firstNameMatch = new MatchPhrasePrefixQuery
            {
                Field = "FirstNameLC",
                Query = firstName
            };

            var middleNameMatch = new MatchPhrasePrefixQuery
            {
                Field = "MiddleNameLC",
                Query = firstName
            };

            // A UserId above zero marks a person linked to a user account.
            var userIdQuery = new NumericRangeQuery
            {
                Field = _propUtils.GetPropertyName<PersonViewModelES>(x => x.UserId),
                GreaterThan = 0
            };

            // A non-user is a person whose UserId is 0 or absent altogether, so documents without
            // the field still land in the notUsers half.
            QueryBase notUserQuery = new TermQuery
            {
                Field = _propUtils.GetPropertyName<PersonViewModelES>(x => x.UserId),
                Value = 0
            } || !new ExistsQuery { Field = _propUtils.GetPropertyName<PersonViewModelES>(x => x.UserId) };

            // Equal first and last names signal one typed term. For example, "smi"/"smi" matches a
            // prefix on any of seven fields. "john"/"smi" needs LastNameLC to start with "smi" and
            // FirstNameLC or MiddleNameLC to start with "john".
            var isSingleSearchTerm = firstName == lastName;

            if (isSingleSearchTerm)
            {
                var lastNameMatch = new MatchPhrasePrefixQuery
                {
                    Field = "LastNameLC",
                    Query = firstName
                };

                // queryBase is reassigned between the users and non-users halves, so each half
                // gets the shared organization filter plus its own UserId condition.
                queryBase = orgTermsQuery && userIdQuery;
                usersQuery = queryBase && (aliasLcQuery || emailQuery || businessFirstNameMatch || businessNameMatch || lastNameMatch || firstNameMatch || middleNameMatch);
                queryBase = orgTermsQuery && notUserQuery;
                notUsersQuery = queryBase && (aliasLcQuery || emailQuery || businessFirstNameMatch || businessNameMatch || lastNameMatch || firstNameMatch || middleNameMatch);
            }
            else
            {
                var lastNameMatch = new MatchPhrasePrefixQuery
                {
                    Field = "LastNameLC",
                    Query = lastName
                };

                queryBase = orgTermsQuery && userIdQuery;
                // In the split-name case users and non-users must both match on last name plus
                // first or middle name.
                usersQuery = queryBase && lastNameMatch && (firstNameMatch || middleNameMatch);
                queryBase = orgTermsQuery && notUserQuery;
                notUsersQuery = queryBase && lastNameMatch && (firstNameMatch || middleNameMatch);
            }

            // Hidden fields are excluded from the returned source, and results are sorted on
            // LastName. Size is one more than resultsCountLimit.
            SearchRequest<PersonViewModelES> usersSearchRequest = new SearchRequest<PersonViewModelES>(typeof(PersonViewModelES))
            {
                Source = new Nest.SourceFilter { Excludes = GetFieldsToExcludeFromSource(hiddenFields) },
                Query = usersQuery,
                Sort = new List<ISort>
                {
                   GetSortField(_propUtils.GetPropertyName<PersonViewModelES>(x => x.LastName), true)
                },
                From = 0,
                Size = resultsCountLimit + 1
            };

            // Identical to the users request apart from the query, so changes to sorting, size or
            // source filtering need to be made in both.
            SearchRequest<PersonViewModelES> notUserSearchRequest = new SearchRequest<PersonViewModelES>(typeof(PersonViewModelES))
            {
                Source = new Nest.SourceFilter { Excludes = GetFieldsToExcludeFromSource(hiddenFields) },
                Query = notUsersQuery,
                Sort = new List<ISort>
                {
                   GetSortField(_propUtils.GetPropertyName<PersonViewModelES>(x => x.LastName),true)
                },
                From = 0,
                Size = resultsCountLimit + 1
            };

            return new MultiSearchRequest
            {
                Operations = new Dictionary<string, ISearchRequest>
                {
                    { "users", usersSearchRequest },
                    { "notUsers", notUserSearchRequest }
                }
            };
        }
        /// <summary>
        /// Returns only people linked to a user whose alias starts with the given text, at most ten
        /// of them.
        /// </summary>
        public List<PersonViewModelES> PerformUserTypeaheadSearch(string firstName, long orgId, bool searchInactive)
        {
            var searchRequest = GetUserTypeaheadSearchRequest(orgId, firstName, searchInactive);
            var result = _client.Search<PersonViewModelES>(searchRequest);

            return result.Documents.ToList();
        }
        /// <summary>
        /// Unlike the people typeahead, this lowercases the input itself, so a null firstName
        /// throws NullReferenceException here. It applies no hidden-field source filter.
        /// </summary>
        private SearchRequest<PersonViewModelES> GetUserTypeaheadSearchRequest(long orgId, string firstName, bool searchInactive)
        {
            QueryBase queryBase = null;

            var orgTermsQuery = GetOrganizationTermsQueryBase(orgId, searchInactive);

            var userIdQuery = new NumericRangeQuery
            {
                Field = "UserId",
                GreaterThan = 0
            };

            var aliasLcQuery = new MatchPhrasePrefixQuery
            {
                Field = "AliasLC",
                Query = firstName.ToLower()
            };

            // All three conditions are required: the organization (owner or external), plus the
            // active filter when it applies, a UserId above zero, and an AliasLC prefix match.
            queryBase = orgTermsQuery && userIdQuery && aliasLcQuery;

            return new SearchRequest<PersonViewModelES>(typeof(PersonViewModelES))
            {
                Query = queryBase,
                Sort = new List<ISort>
                {
                   GetSortField(_propUtils.GetPropertyName<PersonViewModelES>(x => x.LastName), true)
                },
                From = 0,
                Size = 10
            };
        }
        /// <summary>
        /// Produces (OrganizationId = orgId OR ExternalOrganizationIds contains orgId), AND Active
        /// = true unless searchInactive is set.
        /// </summary>
        private QueryBase GetOrganizationTermsQueryBase(long orgId, bool searchInactive)
        {
            QueryBase queryBase = null;
            var orgTerm = new TermQuery
            {
                Field = _propUtils.GetPropertyName<PersonViewModelES>(x => x.OrganizationId),
                Value = orgId
            };

            var orgExtTerm = new TermQuery
            {
                Field = _propUtils.GetPropertyName<PersonViewModelES>(x => x.ExternalOrganizationIds),
                Value = orgId
            };

            queryBase = orgTerm || orgExtTerm;

            if (!searchInactive)
            {
                var activeTerm = new TermQuery
                {
                    Field = _propUtils.GetPropertyName<PersonViewModelES>(x => x.Active),
                    Value = true
                };

                queryBase = queryBase && activeTerm;
            }

            return queryBase;
        }

        /// <summary>
        /// People carry no barcodes; barcode scans search items only.
        /// </summary>
        public override Task<ISearchResponse<ItemViewModelES>> PerformBarcodeGuidSearch<T>(long orgId, long officeId,
            List<Guid> barcodeGuids, int scanBatchSize) =>
            throw new NotSupportedException("Barcode search is not supported for people.");

        /// <summary>
        /// Declared without async, so the exception is thrown directly at the call rather than
        /// returned inside a faulted task.
        /// </summary>
        public override Task<ISearchResponse<ItemViewModelES>> PerformBarcodesSearch<T>(long orgId, long officeId,
            IEnumerable<string> barcodeList, int scanBatchSize) =>
            throw new NotSupportedException("Barcode search is not supported for people.");

        protected override string NestedProjectionProperty => "People";
        protected override StaticField OfficeFilterField => null;
    }
}
