/*
 * Builds and runs Elasticsearch searches over the items index and maps the hits to item list view
 * models. Most entry points set the shared _model, call InitialFilterDefinition to add people,
 * office, custody-organization, creating-organization and organization filters to the query state
 * held by the base builder, and then hand off to a base search method that runs the query. The
 * global search builds the same office and organization filters from explicit arguments and adds
 * per-string text queries. The barcode, random-audit and transaction members either build
 * standalone SearchRequest objects or append static fields to a SearchViewModel. The filter
 * properties and UserId read instance state, so the model assignment and SetUserId must happen
 * before filters are built.
 */
#nullable disable
using AutoMapper;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Extensions;
using Core.Helpers.FieldsSettings;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Helpers;
using Core.Helpers.Permissions;
using Core.Helpers.Querying.ES.ESQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using Core.Helpers.Relationships;
using Microsoft.Extensions.Logging;
using Nest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using static Core.Helpers.Querying.StringConstants;

namespace Core.Helpers.Querying.ES
{
    /// <summary>
    /// Specialises the generic base builder for item documents and also implements the random-audit
    /// and transaction query interfaces; per-search state lives in _model and _userId, so searches
    /// run concurrently on one instance would share it.
    /// </summary>
    public class ItemEsQueryBuilder : EsQueryBuilderBase<Core.Db.ElasticSearch.ItemViewModelES, Core.Db.Mongo.ItemViewModelList>, IItemRandomAuditQuery, IItemTransactionQuery
    {
        private readonly IOrganizationFieldsSettingsHelper _organizationFieldsSettingsHelper;
        private readonly IOrganizationItemSharingHelper _organizationItemSharingHelper;
        private readonly IPropUtils _propUtils;
        private readonly IMapper _mapper;
        private readonly IPermissionsHelper _permissionsHelper;
        /// <summary>
        /// Supplies the Elasticsearch client used by the two barcode scan searches; the other
        /// searches go through the base builder's _client or its search methods.
        /// </summary>
        private readonly IEsUpdateHelper<Core.Db.ElasticSearch.ItemViewModelES> _itemEsUpdateHelper;

        private readonly ILogger<ItemEsQueryBuilder> logger;

        /// <summary>
        /// User whose selectable offices are excluded by the creating-organization filter; set to
        /// -1 in the constructor and changed only through SetUserId.
        /// </summary>
        private long _userId { get; set; }

        /// <summary>
        /// esConfig.ItemsIndex is passed to the base class, which makes the items index the index
        /// searched through the base builder.
        /// </summary>
        public ItemEsQueryBuilder(
            IElasticSearchConfig esConfig,
            IDataCache dataCache,
            IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper,
            IOrganizationItemSharingHelper organizationItemSharingHelper,
            IPropUtils propUtils,
            IJsonConverter jsonConverter,
            IMapper mapper,
            INestedFilterBuilder nestedFilterBuilder,
            IESQueryTypesBuilder eSQueryTypesBuilder,
            IPermissionsHelper permissionsHelper,
            IEsUpdateHelper<Core.Db.ElasticSearch.ItemViewModelES> itemEsUpdateHelper,
            IGetSortFieldHandler<Core.Db.ElasticSearch.ItemViewModelES> sortHandler, ILogger<ItemEsQueryBuilder> logger) :
            base(esConfig, dataCache, jsonConverter, nestedFilterBuilder, eSQueryTypesBuilder,
                sortHandler, esConfig.ItemsIndex)
        {
            _organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
            _organizationItemSharingHelper = organizationItemSharingHelper;
            _propUtils = propUtils;
            _mapper = mapper;
            _permissionsHelper = permissionsHelper;
            _itemEsUpdateHelper = itemEsUpdateHelper;
            this.logger = logger;
            // -1 marks that no user has been set; a search run before SetUserId looks up
            // selectable offices for -1.
            _userId = -1;
        }

        /// <summary>
        /// Adds office, custody-organization and creating-organization filters to the base
        /// builder's query state. It returns true when it reaches the point of adding filters and
        /// false when it adds none. The string arguments are the index field names to filter on;
        /// the StaticField arguments supply the IS or IS NOT criterion.
        /// </summary>
        protected bool OfficesAndSharedOrgFilterDefinition(ICollection<long> selectedOfficeIds,
            StaticField officeField, string officeFieldName, ICollection<long> sharedOrgIds,
            StaticField sharedOrgField, string sharedOrgFieldName, ICollection<long> fromOrgIds,
            StaticField fromOrgField, string fromOrgFieldName, long orgId, bool searchRegardlessOfOffice = false)
        {
            // A list with entries but no field definition cannot be applied, so the whole filter
            // is skipped; a missing office field always skips it, even when every list is empty.
            if (officeField == null || (sharedOrgIds.Count > 0 && sharedOrgField == null) ||
                (fromOrgIds.Count > 0 && fromOrgField == null))
                return false;
            // Also returns false when every list is empty, or when the search ignores offices and
            // has no creating-organization ids, because office and custody lists are not used in
            // that mode. Example: searchRegardlessOfOffice true, fromOrgIds empty, officeIds [3]
            // returns false and adds nothing.
            if ((officeField == null || selectedOfficeIds.Count == 0) &&
                (sharedOrgField == null || sharedOrgIds.Count == 0) && (fromOrgField == null || fromOrgIds.Count == 0) ||
                (fromOrgField == null || fromOrgIds == null || fromOrgIds.Count <= 0) && searchRegardlessOfOffice)
                return false;
            // With both offices and custody organizations selected, the two terms clauses go into
            // one nested bool group opened by StartNewNestedBool and closed by FinishNestedBool;
            // this branch does not read either field's SearchCriteria.
            if (!searchRegardlessOfOffice && selectedOfficeIds.Count > 0 && sharedOrgIds.Count > 0)
            {
                // The terms helpers take object lists, so the long ids are boxed.
                var officeIdsList = selectedOfficeIds.Cast<object>().ToList();
                var orgIdList = sharedOrgIds.Cast<object>().ToList();
                StartNewNestedBool();
                AddNestedOrTermsBool(officeFieldName, officeIdsList);
                AddNestedOrTermsBool(sharedOrgFieldName, orgIdList);
                FinishNestedBool();
            }
            else if (!searchRegardlessOfOffice)
            {
                // Here at most one of the two lists has entries; offices go through the base
                // office filter, which receives officeField and reads it there.
                if (selectedOfficeIds.Count > 0) OfficesFilterDefinition(selectedOfficeIds, officeField, officeFieldName);

                if (sharedOrgIds.Count > 0)
                {
                    var orgIdList = sharedOrgIds.Cast<object>().ToList();
                    // IS adds a terms match on the custody organization; every other criterion
                    // turns it into a terms exclusion.
                    if (sharedOrgField.SearchCriteria == (int)FilterCriteriaType.IS)
                        AddTermsQuery(sharedOrgFieldName, orgIdList);
                    else
                        AddTermsNotQuery(sharedOrgFieldName, orgIdList);
                }
            }

            // Creating-organization ids are applied whether or not the search ignores offices, and
            // in that mode they are the only filter added.
            if (fromOrgIds.Count > 0)
            {
                var orgIdList = fromOrgIds.Cast<object>().ToList();
                if (fromOrgField.SearchCriteria == (int)FilterCriteriaType.IS)
                    AddTermsQuery(fromOrgFieldName, orgIdList);
                else
                    AddTermsNotQuery(fromOrgFieldName, orgIdList);
                // When only creating organizations are chosen, items currently in offices the user
                // may select are excluded. Example: fromOrgIds [5] with IS, no offices or custody
                // orgs, user can select offices [1,2]: CreatingOrgId in [5] and CurrentOfficeId
                // not in [1,2].
                if (selectedOfficeIds.Count == 0 && sharedOrgIds.Count == 0 && !searchRegardlessOfOffice)
                {
                    // UserId returns _userId, so SetUserId must run first for this lookup to use
                    // the real user.
                    var officeIds = _permissionsHelper.GetIdsOfOfficesUserCanSelect(orgId, UserId).Cast<object>()
                        .ToList();
                    AddTermsNotQuery(officeFieldName, officeIds);
                }
            }

            return true;
        }

        /// <summary>
        /// Reads its inputs from _model, so callers assign _model first. Filters are added in
        /// order: people, then office, custody and creating organization, then organization access.
        /// </summary>
        protected override void InitialFilterDefinition(long selectedOrgId)
        {
            // Null and empty lists both mean no people restriction.
            if (_model.PeopleIds != null && _model.PeopleIds.Count > 0)
            {
                var peopleIds = new List<object>();
                foreach (var peopleId in _model.PeopleIds) peopleIds.Add(peopleId);

                AddTermsQuery(_propUtils.GetPropertyName<ItemViewModelES>(x => x.PeopleIds), peopleIds);
            }

            // True only when a static field named SearchRegardlessOfOffice exists and its Model is
            // a boxed bool true; any other value or type, or a missing field, reads as false.
            var searchRegardlessOfOffice = _model.StaticFields
                                               .Where(x => x.FieldName == StringConstants.SearchRegardlessOfOffice)
                                               ?.FirstOrDefault()?.Model as bool? == true;

            // The field definitions come from the overridden properties that find the model's
            // static fields by name; the boolean result is ignored, so a skipped filter simply
            // adds no office or organization clauses.
            OfficesAndSharedOrgFilterDefinition(_model.OfficeIds, OfficeFilterField,
                _propUtils.GetPropertyName<ItemViewModelES>(x => x.CurrentOfficeId), _model.CustodyOrgIds,
                CustodyOrgFilterField, _propUtils.GetPropertyName<ItemViewModelES>(x => x.CustodyOrgId),
                _model.FromOrgIds, FromOrgFilterField, _propUtils.GetPropertyName<ItemViewModelES>(x => x.CreatingOrgId),
                selectedOrgId, searchRegardlessOfOffice);

            // Both field names are handed to the base organization filter together with the
            // selected organization id.
            var fieldNames = new List<string>
            {
                _propUtils.GetPropertyName<ItemViewModelES>(x => x.CreatingOrgId),
                _propUtils.GetPropertyName<ItemViewModelES>(x => x.SharedOrgIds)
            };

            OrganizationFilterDefinitionOr(selectedOrgId, fieldNames);
        }

        /// <summary>
        /// Call before a search whose creating-organization filter needs the user's selectable
        /// offices.
        /// </summary>
        public override void SetUserId(long userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// Synchronous search. _model is assigned before InitialFilterDefinition because the filter
        /// properties read it. The stopwatch restarts after each phase, so each log entry covers
        /// one phase only: filters, query or mapping.
        /// </summary>
        public override Tuple<List<ItemViewModelList>, long> PerformSearch(SearchViewModel model, long orgId)
        {
            var sw = new Stopwatch();
            _model = model;
            sw.Start();
            // Hidden item fields of the organization are passed on to the base search.
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Item, orgId);

            //Set Initial Filter
            InitialFilterDefinition(orgId);
            DefaultItemLogger.Logger.InitialFilter(sw);
            logger.LogInformation("func: {func} {ms}", "itemInitialFilter", sw.ElapsedMilliseconds);
            sw.Restart();

            var response = PerformSearch(model, hiddenFields);
            DefaultItemLogger.Logger.PerformSearch(sw);
            logger.LogInformation("func: {func} {ms}", "itemPerformSearch", sw.ElapsedMilliseconds);
            sw.Restart();

            // Each document is mapped one at a time; the returned total is the response's hit
            // count, not the number of documents mapped.
            var docs = response.Documents.Select(i => _mapper.Map<ItemViewModelList>(i)).ToList();

            DefaultItemLogger.Logger.Automapper(sw);
            logger.LogInformation("func: {func} {ms}", "itemAutomapper", sw.ElapsedMilliseconds);
            sw.Stop();
            return Tuple.Create(docs, response.Total);
        }

        /// <summary>
        /// Asynchronous counterpart of the search above with the same phase timing, plus a
        /// hit-count cut-off before mapping.
        /// </summary>
        public override async Task<Tuple<List<ItemViewModelList>, long>> PerformSearchAsync(SearchViewModel model,
            long orgId)
        {
            var sw = new Stopwatch();
            _model = model;
            sw.Start();
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Item, orgId);

            //Set Initial Filter
            InitialFilterDefinition(orgId);
            DefaultItemLogger.Logger.InitialFilter(sw);
            logger.LogInformation("func: {func} {ms}", "itemInitialFilter", sw.ElapsedMilliseconds);
            sw.Restart();

            var response = await PerformSearchAsync(model, hiddenFields);
            DefaultItemLogger.Logger.PerformSearch(sw);
            logger.LogInformation("func: {func} {ms}", "itemPerformSearch", sw.ElapsedMilliseconds);
            sw.Restart();

            // Above 200000 hits no documents are mapped and an empty list is returned with the
            // real total. Example: a total of 250000 yields an empty list and 250000.
            if (response.Total > 200000)
            {
                return Tuple.Create(new List<ItemViewModelList>(), response.Total);
            }
            var docs = await _mapper.AutoMapItems<ItemViewModelES, ItemViewModelList>(response.Documents.ToList(), false, 4);
            DefaultItemLogger.Logger.Automapper(sw);
            logger.LogInformation("func: {func} {ms}", "itemAutomapper", sw.ElapsedMilliseconds);
            sw.Stop();
            return Tuple.Create(docs, response.Total);
        }

        /// <summary>
        /// Free-text search across many item fields. It does not read _model: office and custody
        /// filters come from the arguments, with IS criteria built locally so both lists act as
        /// inclusions.
        /// </summary>
        public override async Task<Tuple<List<ItemViewModelList>, long>> PerformSearchGlobal(string[] searchStrings,
            long orgId, List<long> officeIds, TrackerContext db,
            int pageNumber, int pageSize, string orderBy, bool orderByAsc)
        {
            var officeField = new StaticField
            {
                SearchCriteria = (int)FilterCriteriaType.IS
            };

            var custodyOrgField = new StaticField
            {
                SearchCriteria = (int)FilterCriteriaType.IS
            };

            var fromOrgField = new StaticField
            {
                SearchCriteria = (int)FilterCriteriaType.IS
            };

            // Custody organizations are the organizations with an active sharing relationship to
            // orgId; creating-organization ids are passed empty, so that branch adds nothing.
            var organizationsWithRelationship =
                await _organizationItemSharingHelper.GetActiveOrganizationIds(orgId);
            OfficesAndSharedOrgFilterDefinition(officeIds, officeField,
                _propUtils.GetPropertyName<ItemViewModelES>(x => x.CurrentOfficeId), organizationsWithRelationship,
                custodyOrgField, _propUtils.GetPropertyName<ItemViewModelES>(x => x.CustodyOrgId),
                new List<long>(), fromOrgField, _propUtils.GetPropertyName<ItemViewModelES>(x => x.CreatingOrgId),
                orgId, false);

            var fieldNames = new List<string>
            {
                _propUtils.GetPropertyName<ItemViewModelES>(x => x.CreatingOrgId),
                _propUtils.GetPropertyName<ItemViewModelES>(x => x.SharedOrgIds)
            };

            // Same organization access filter as the model-driven searches, on creating
            // organization and shared organization ids.
            OrganizationFilterDefinitionOr(orgId, fieldNames);

            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Item, orgId);
            var paramList = new List<List<QueryContainer>>();
            // Checkbox form ids are looked up once for all search strings and reused by each
            // string's form-field query.
            var checkBoxFormIds = await GetSearchCheckBoxFormIds(searchStrings, orgId, ModelType.Items, db);
            // Each search string is lowercased and gets its own list of per-field queries; one
            // list per string goes into paramList for the base global search.
            foreach (var searchString in searchStrings.Select(x => x.ToLower()))
            {
                var searchStringQueries = new List<QueryContainer>();

                // The LC fields are queried with the lowercased string, as are Status and
                // Category.
                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.DescriptionLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.RecoveryLocationLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.LocationLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.Status),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.Category),
                    searchString));
                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.CustodyReason),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.RecoveredByLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.SubmittedByLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.CustodianLC),
                    searchString));
                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.CurrentOfficeNameLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.PrimaryCaseNumberLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.RecoveredByLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.MakeLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.ModelLC),
                    searchString));

                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.SerialNumberLC),
                    searchString));
                searchStringQueries.Add(SetQueryForGlobalSearch(_propUtils.GetPropertyName<ItemViewModelES>(x => x.RecoveredByLC),
                    searchString));
                // Form-field, tag and barcode queries are added after the item fields, so custom
                // form data, tags and barcodes are searched as well.
                searchStringQueries.Add(await GetFormFieldsForGlobalSearch(db, orgId, searchString, ModelType.Items, checkBoxFormIds));
                searchStringQueries.Add(SetTagQueryForGlobalSearch(searchString));
                searchStringQueries.Add(SetBarcodeQueryForGlobalSearch(searchString));
                paramList.Add(searchStringQueries);
            }

            // Sorting, paging and hidden fields are handed to the base method with the per-string
            // query lists.
            var response = await PerformSearchGlobal(orderBy, orderByAsc, paramList, hiddenFields, pageNumber,
                pageSize);

            var docs = await _mapper.AutoMapItems<ItemViewModelES, ItemViewModelList>(response.Documents.ToList(), true, 4);
            return Tuple.Create(docs, response.Total);
        }

        /// <summary>
        /// Scroll search with the same filter setup as PerformSearch; the scroll id is returned so
        /// callers can request later pages.
        /// </summary>
        public override async Task<Tuple<List<ItemViewModelList>, long, string>> PerformSearchScroll(
            SearchViewModel model, long orgId)
        {
            _model = model;
            InitialFilterDefinition(orgId);
            var response = await PerformSearchScroll(model);
            var docs = await _mapper.AutoMapItems<ItemViewModelES, ItemViewModelList>(response.Documents.ToList(), true, 4);
            return Tuple.Create(docs, response.Total, response.ScrollId);
        }

        /// <summary>
        /// Looks up items by barcode GUIDs for one scan batch; the request is built here and sent
        /// through the update helper's client instead of a base search method.
        /// </summary>
        public override async Task<ISearchResponse<Core.Db.ElasticSearch.ItemViewModelES>> PerformBarcodeGuidSearch<T>(
            long orgId,
            long officeId,
           List<Guid> barcodeGuids,
           int scanBatchSize
           )
        {
            // The organization's hidden item fields are excluded from the returned source.
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Item, orgId);
            var searchRequest = this.GetGuidScanItemsSearchRequest<Core.Db.ElasticSearch.ItemViewModelES>(orgId, officeId, barcodeGuids, scanBatchSize, hiddenFields);
            var client = _itemEsUpdateHelper.GetESClient();
            return await client.SearchAsync<Core.Db.ElasticSearch.ItemViewModelES>(searchRequest);
        }

        public override async Task<ISearchResponse<Core.Db.ElasticSearch.ItemViewModelES>> PerformBarcodesSearch<T>(
            long orgId,
            long officeId,
            IEnumerable<string> barcodeList,
            int scanBatchSize
            )
        {
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Item, orgId);
            var searchRequest = this.GetScanItemsSearchRequest<Core.Db.ElasticSearch.ItemViewModelES>(orgId, officeId, barcodeList, scanBatchSize, hiddenFields);
            var client = _itemEsUpdateHelper.GetESClient();
            return await client.SearchAsync<Core.Db.ElasticSearch.ItemViewModelES>(searchRequest);
        }

        /// <summary>
        /// Builds a request requiring Barcode to be one of the GUIDs and the item to be created by
        /// or in custody of orgId.
        /// </summary>
        private SearchRequest<T> GetGuidScanItemsSearchRequest<T>(
           long orgId,
           long officeId,
          IEnumerable<Guid> barcodeGuids,
          long scanBatchSize,
          IEnumerable<string> hiddenFields = null
           )
        {
            var elasticQueryContainer = new ElasticQueryContainer();

            // With no GUIDs the barcode clause is left out, so the request matches any item of the
            // organization, up to the batch size.
            if (barcodeGuids.Any())
            {
                elasticQueryContainer.andQuery.Add(
                    new TermsQuery()
                    {
                        Field = "Barcode",
                        Terms = barcodeGuids.Cast<object>().AsEnumerable()
                    });
            }
            // Two should clauses with MinimumShouldMatch 1 mean an item matches when CreatingOrgId
            // or CustodyOrgId equals orgId.
            elasticQueryContainer.orQuery.Add(new TermQuery { Field = _propUtils.GetPropertyName<Core.Db.ElasticSearch.ItemViewModelES>(x => x.CreatingOrgId), Value = orgId });
            elasticQueryContainer.orQuery.Add(new TermQuery { Field = _propUtils.GetPropertyName<Core.Db.ElasticSearch.ItemViewModelES>(x => x.CustodyOrgId), Value = orgId });

            // Only the first page is requested: From 0 and Size equal to scanBatchSize cast to
            // int.
            return new SearchRequest<T>(typeof(T))
            {
                Source = new Nest.SourceFilter

                {
                    Excludes = GetFieldsToExcludeFromSource(hiddenFields)
                },
                Query = new BoolQuery()
                {
                    Must = elasticQueryContainer.andQuery,
                    Should = elasticQueryContainer.orQuery,
                    MinimumShouldMatch = 1
                },
                From = 0,
                Size = (int)scanBatchSize
            };
        }


        /// <summary>
        /// Builds a request for items carrying any of the given barcode strings in their nested
        /// Barcodes collection, limited to items created by or in custody of orgId.
        /// </summary>
        private SearchRequest<T> GetScanItemsSearchRequest<T>(
           long orgId,
           long officeId,
           IEnumerable<string> barcodes,
           long scanBatchSize,
           IEnumerable<string> hiddenFields = null
            )
        {
            var elasticQueryContainer = new ElasticQueryContainer();
            var queryContainers = new List<QueryContainer>();
            // Reuses the argument when it is already a List; other sequences are enumerated once
            // into a new list.
            var barcodeList = barcodes is List<string> ? (List<string>)barcodes : barcodes.ToList();

            // Barcodes is removed from the exclusions, so the returned documents include their
            // barcodes even when the organization hides that field.
            if (hiddenFields != null && hiddenFields.Contains("Barcodes"))
            {
                // remove barcodes from hiddenFields if it is added
                hiddenFields = hiddenFields.Where(f => f != "Barcodes").ToList();
            }

            foreach (var barcode in barcodeList)
            {
                // Each barcode is lowercased and matched as a phrase against BarcodeSearchString
                // inside the nested documents.
                var matchPhraseQuery = new MatchPhraseQuery
                {
                    Field = BarcodeSearchString,
                    Query = barcode.ToLower()
                };
                queryContainers.Add(matchPhraseQuery);
            }
            // A bool with only should clauses needs one of them to match, so an item qualifies
            // when any nested barcode matches any given barcode; with no barcodes the nested
            // clause is omitted and only the organization clauses remain.
            if (queryContainers.Any())
            {
                elasticQueryContainer.andQuery.Add(
                    new NestedQuery
                    {
                        Path = "Barcodes",
                        Query = new BoolQuery
                        {
                            Should = queryContainers
                        }
                    });
            }
            elasticQueryContainer.orQuery.Add(new TermQuery { Field = _propUtils.GetPropertyName<Core.Db.ElasticSearch.ItemViewModelES>(x => x.CreatingOrgId), Value = orgId });
            elasticQueryContainer.orQuery.Add(new TermQuery { Field = _propUtils.GetPropertyName<Core.Db.ElasticSearch.ItemViewModelES>(x => x.CustodyOrgId), Value = orgId });

            return new SearchRequest<T>(typeof(T))
            {
                Source = new Nest.SourceFilter

                {
                    Excludes = GetFieldsToExcludeFromSource(hiddenFields)
                },
                Query = new BoolQuery()
                {
                    Must = elasticQueryContainer.andQuery,
                    Should = elasticQueryContainer.orQuery,
                    MinimumShouldMatch = 1
                },
                From = 0,
                Size = (int)scanBatchSize
            };
        }

        /// <summary>
        /// Returns a page of items in a random, repeatable order: items in officeId with one of the
        /// given statuses, optionally in a category or given locations, and outside excluded
        /// containers.
        /// </summary>
        public async Task<Tuple<List<ItemViewModelList>, long>> GetRandomItems(
            long orgId, 
            long officeId, 
            int start, 
            int count,
            long? categoryId,
            List<long> locationIds,
            long seed, 
            List<long> itemStatusIds,
            List<long> containersToExclude = null,
            IEnumerable<string> hiddenFields = null)
        {
            var elasticQueryContainer = new ElasticQueryContainer();
            // Office and status are mandatory clauses; itemStatusIds must be non-null because it
            // is enumerated directly.
            elasticQueryContainer.andQuery.Add(new TermQuery { Field = _propUtils.GetPropertyName<ItemViewModelES>(x => x.CurrentOfficeId), Value = officeId });
            var statuses = new List<object>();
            foreach (var itemStatusId in itemStatusIds)
                statuses.Add(itemStatusId);
            elasticQueryContainer.andQuery.Add(new TermsQuery
            {
                Field = _propUtils.GetPropertyName<ItemViewModelES>(x => x.StatusId),
                Terms = statuses
            });
            if (categoryId.HasValue)
            {
                elasticQueryContainer.andQuery.Add(new TermQuery { Field = _propUtils.GetPropertyName<ItemViewModelES>(x => x.CategoryId), Value = categoryId.Value });
            }

            // Location ids are matched against either the item's location or its last location, as
            // should clauses.
            var locationQueryContainer = new ElasticQueryContainer();

            if (locationIds != null)
            {
                var locs = new List<object>();
                foreach (var locationId in locationIds)
                    locs.Add(locationId);
                // we want item in container
                locationQueryContainer.orQuery.Add(new TermsQuery { Field = "LocationId", Terms = locs });
                locationQueryContainer.orQuery.Add(new TermsQuery { Field = "LastLocationId", Terms = locs });
            }

            var containersQueryContainer = new ElasticQueryContainer();
            if (containersToExclude != null)
            {
                var containers = new List<object>();
                foreach (var container in containersToExclude)
                    containers.Add(container);
                // Excluded containers are checked against the same two fields as must-not clauses,
                // so an item whose location or last location is one of them is dropped.
                containersQueryContainer.notQuery.Add(new TermsQuery { Field = "LocationId", Terms = containers });
                containersQueryContainer.notQuery.Add(new TermsQuery { Field = "LastLocationId", Terms = containers });
            }

            // MinimumShouldMatch is 1 only when locationIds was supplied, which makes one location
            // clause mandatory. The seeded random score replaces relevance, and sorting on _score
            // ascending gives a shuffled order that repeats for the same seed while the matching
            // items are unchanged, so start and count page through one fixed shuffle.
            var query = new SearchRequest<ItemViewModelES>()
            {
                Source = new Nest.SourceFilter
                {
                    Excludes = GetFieldsToExcludeFromSource(hiddenFields)
                },

                Query = new FunctionScoreQuery()
                {
                    Query = new BoolQuery()
                    {
                        Must = elasticQueryContainer.andQuery,
                        Should = locationQueryContainer.orQuery,
                        MustNot = containersQueryContainer.notQuery,
                        MinimumShouldMatch = locationIds != null ? 1 : 0
                    },
                    Functions = new List<IScoreFunction>
                    {
                        new RandomScoreFunction
                        {
                            Seed = seed
                        }
                    }
                },
                Sort = new List<ISort>
                {
                    new FieldSort { Field = "_score", Order = SortOrder.Ascending }
                },
                From = start,
                Size = count,
            };
            // Sent through the base builder's _client; hits are mapped one at a time and the total
            // counts all matches, not only this page.
            var result = await _client.SearchAsync<ItemViewModelES>(query);
            var docs = result.Documents.Select(i => _mapper.Map<ItemViewModelList>(i)).ToList();
            return Tuple.Create(docs, result.Total);
        }

        /// <summary>
        /// Counts items for the query after appending an IS_NOT static field on CustodyOrgId. The
        /// list is copied before the append, but the copy is assigned back, so countQuery keeps the
        /// added field after the call.
        /// </summary>
        public async Task<long> CountUnsuitableTransactionItems(SearchViewModel countQuery, long orgId)
        {
            var staticFields = countQuery.StaticFields.ToList();
            staticFields.Add(new StaticField
            {
                FieldName = "CustodyOrgId",
                SearchCriteria = (int)FilterCriteriaType.IS_NOT
            });

            countQuery.StaticFields = staticFields;
            var count = await PerformESCalculationCountBasic(countQuery, orgId);

            // The query container is reset after counting, so the filters built for the count do
            // not carry into the next search made with this builder.
            ResetQueryContainer();

            return count;
        }

        /// <summary>
        /// Only edits the model: appends a CustodyOrgId field with the
        /// IS_NOT_AND_DOES_NOT_SHOW_IN_LIST criterion for a later search on the same model to
        /// apply; no query runs here.
        /// </summary>
        public void ExcludeUnsuitableTransactionItems(SearchViewModel query)
        {
            var staticFields = query.StaticFields.ToList();
            staticFields.Add(new StaticField
            {
                FieldName = "CustodyOrgId",
                SearchCriteria = (int)FilterCriteriaType.IS_NOT_AND_DOES_NOT_SHOW_IN_LIST
            });

            query.StaticFields = staticFields;
        }

        /// <summary>
        /// Supplies "Cases" to the base class as the nested projection property.
        /// </summary>
        protected override string NestedProjectionProperty => "Cases";
        /// <summary>
        /// The three filter properties search _model's static fields by name each time they are
        /// read and return null when no field has that name; _model must be set before any of them
        /// is read.
        /// </summary>
        protected override StaticField OfficeFilterField =>
    _model.StaticFields.FirstOrDefault(s => s.FieldName == OfficeSelectionName);
        protected override StaticField CustodyOrgFilterField =>
            _model.StaticFields.FirstOrDefault(s => s.FieldName == CustodyOrgSelectionName);

        protected override StaticField FromOrgFilterField =>
            _model.StaticFields.FirstOrDefault(s => s.FieldName == FromOrgSelectionName);

        /// <summary>
        /// Gives the base class _userId, which stays -1 until SetUserId is called.
        /// </summary>
        protected override long UserId => _userId;

    }
}
