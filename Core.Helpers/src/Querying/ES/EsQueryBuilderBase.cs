/*
 * Builds Elasticsearch queries for one indexed view-model type and runs them as paged searches,
 * scroll continuations, counts, numeric aggregations over form data and a multi-group global
 * search. Each search entry point first loads a SearchViewModel into shared fields through
 * InitializeVariables. Nested filters, custom form fields and static fields then append clauses to
 * the must, should and must-not lists of _queryContainer, and one bool query is assembled from
 * those lists. Nested-query and nested-bool helpers stage clauses in separate lists: a Start call
 * replaces them, and a Finish call wraps them and appends the result as one must clause. Query
 * state lives in instance fields and keeps growing until ResetQueryContainer, so an instance
 * serves one search at a time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Core.Db;
using Core.Db.ElasticSearch;
using Core.Db.Helpers;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.ESQueryTypes;
using Core.Helpers.Querying.ES.ESQueryTypes.CustomFieldTypes;
using Core.Helpers.Querying.ES.ESQueryTypes.StaticFieldTypes;
using Core.Helpers.Querying.NestedFilters;
using Elasticsearch.Net;
using Microsoft.EntityFrameworkCore;
using Nest;

namespace Core.Helpers.Querying.ES
{
    /// <summary>
    /// Abstract base shared by the concrete searchers. TViewModel is the document type mapped to
    /// the index, and TViewModelList is the row type returned by the public search methods that
    /// subclasses implement; subclasses also supply the organization filter and the projection
    /// property.
    /// </summary>
    public abstract class EsQueryBuilderBase<TViewModel, TViewModelList> : EsBase<TViewModel>, IEsQueryBuilder<TViewModelList>
        where TViewModel : class
    {
        /// <summary>
        /// Size cap for the request in GetLocalNestedFilterIds. Only ids carried by at most this
        /// many matching documents are collected.
        /// </summary>
        private const int MaxRelatedFilterReturn = 10000;
        /// <summary>
        /// Static fields whose name starts with this prefix are skipped by AddStaticFieldQuery and
        /// never become clauses.
        /// </summary>
        private const string SavedSearchIdPrefix = "SavedSearchId_";
        /// <summary>
        /// Indexed field that CreateLocationFilter matches location ids against.
        /// </summary>
        private const string LocationIdString = "LocationId";

        /// <summary>
        /// Search input of the current call. InitializeVariables replaces it on every search, and
        /// every query-building step reads it.
        /// </summary>
        protected SearchViewModel _model;

        private readonly IElasticSearchConfig _esConfig;
        protected readonly IJsonConverter _jsonConverter;
        private readonly IDataCache _dataCache;

        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IESQueryTypesBuilder _eSQueryTypesBuilder;

        /// <summary>
        /// Top-level clause lists: andQuery becomes must, orQuery becomes should and notQuery
        /// becomes must_not. It is not cleared between searches; only ResetQueryContainer replaces
        /// it.
        /// </summary>
        protected ElasticQueryContainer _queryContainer = new ElasticQueryContainer();
        /// <summary>
        /// Staging lists for one nested query on form data. StartNewNestedQuery replaces them and
        /// FinishNestedQuery wraps them into a NestedQuery.
        /// </summary>
        private List<QueryContainer> _nestedQueries = new List<QueryContainer>();
        private List<QueryContainer> _nestedNotQueries = new List<QueryContainer>();
        private List<QueryContainer> _nestedOrQueries = new List<QueryContainer>();

        /// <summary>
        /// Staging lists for one grouped, non-nested bool clause. StartNewNestedBool replaces them
        /// and FinishNestedBool appends them to andQuery.
        /// </summary>
        private List<QueryContainer> _nestedBool = new List<QueryContainer>();

        private List<QueryContainer> _nestedNotBool = new List<QueryContainer>();
        private List<QueryContainer> _nestedOrBool = new List<QueryContainer>();

        /// <summary>
        /// Filters built from the current model by the nested filter builder. Each one contributes
        /// a list of allowed document ids.
        /// </summary>
        private List<INestedFilter> _nestedFilters;
        /// <summary>
        /// Source fields to leave out of returned documents for the current search; null excludes
        /// nothing.
        /// </summary>
        private IEnumerable<string> hiddenFields;
        /// <summary>
        /// Built once in the constructor from the configured URIs and reused for every request of
        /// this instance.
        /// </summary>
        protected ElasticClient _client;
        /// <summary>
        /// Name given to each Min, Max, Sum or Average aggregation, and the key used to read its
        /// value back from the bucket.
        /// </summary>
        protected const string FormValueString = "FormValue";

        /// <summary>
        /// Index used for the default mapping of TViewModel and for opening point-in-time contexts.
        /// </summary>
        private readonly string indexName;

        protected EsQueryBuilderBase(IElasticSearchConfig esConfig, IDataCache dataCache, IJsonConverter jsonConverter,
            INestedFilterBuilder nestedFilterBuilder, IESQueryTypesBuilder eSQueryTypesBuilder,
            IGetSortFieldHandler<TViewModel> sortFieldHandler, string indexName) : base(dataCache, sortFieldHandler)
        {
            _esConfig = esConfig;
            _dataCache = dataCache;
            _jsonConverter = jsonConverter;
            _nestedFilterBuilder = nestedFilterBuilder;
            _eSQueryTypesBuilder = eSQueryTypesBuilder;
            this.indexName = indexName;
            // The client is created at construction, so the configured URIs are read once per
            // instance.
            SetSettings(indexName);
        }

        private void SetSettings(string indexName)
        {
            var uris = _esConfig.ElasticSearchUri.Select(x => new Uri(x ?? ""));
            var pool = new StaticConnectionPool(uris);
            // DefaultFieldNameInferrer(p => p) keeps C# property names unchanged instead of NEST's
            // default camel-casing, so literal field names such as "Id" or "LocationId" must match
            // the index exactly. DisableDirectStreaming buffers the bodies so the callback below
            // can read them.
            var settings = new ConnectionSettings(pool)
                .DefaultMappingFor<TViewModel>(m => m
                    .IndexName(indexName)
                )
                .DefaultFieldNameInferrer(p => p)
                .DisableDirectStreaming()
                .IncludeServerStackTraceOnError()
                .OnRequestCompleted(details =>
                {
                    // Writes every request and response body to debug output. Either body can be
                    // null when nothing was sent or buffered, hence the checks.
                    Debug.WriteLine("### ES REQEUST ###");
                    if (details.RequestBodyInBytes != null)
                        Debug.WriteLine(Encoding.UTF8.GetString(details.RequestBodyInBytes));

                    Debug.WriteLine("### ES RESPONSE ###");
                    if (details.ResponseBodyInBytes != null)
                        Debug.WriteLine(Encoding.UTF8.GetString(details.ResponseBodyInBytes));
                });

            _client = new ElasticClient(settings);
        }

        /// <summary>
        /// Match-phrase-prefix query: the terms must appear in order and the last one may be a
        /// prefix, so "blue ch" matches "blue chair".
        /// </summary>
        protected QueryContainer SetQueryForGlobalSearch(string field, string searchString)
        {
            QueryBase q = new MatchPhrasePrefixQuery
            {
                Field = field,
                Query = searchString
            };

            return q;
        }

        /// <summary>
        /// Exact term query. The caller passes an already typed value (long, DateTime, double or
        /// bool) so that it compares against the indexed field type.
        /// </summary>
        protected QueryContainer SetTermQueryForGlobalSearch(string field, object searchString)
        {
            QueryBase q = new TermQuery
            {
                Field = field,
                Value = searchString
            };

            return q;
        }

        /// <summary>
        /// Tags are indexed as nested objects, so the prefix match on Tags.Name has to run inside a
        /// nested query on the Tags path.
        /// </summary>
        protected QueryContainer SetTagQueryForGlobalSearch(string searchString)
        {
            QueryBase query = new NestedQuery
            {
                Query = new MatchPhrasePrefixQuery
                {
                    Field = TagSearchString,
                    Query = searchString
                },
                Path = TagsPath
            };

            return query;
        }

        /// <summary>
        /// Same nested prefix pattern as the tag search, applied to the Barcodes.ValueLC field
        /// under the Barcodes path.
        /// </summary>
        protected QueryContainer SetBarcodeQueryForGlobalSearch(string searchString)
        {
            QueryBase query = new NestedQuery
            {
                Query = new MatchPhrasePrefixQuery
                {
                    Field = BarcodeSearchString,
                    Query = searchString
                },
                Path = BarcodePath
            };

            return query;
        }

        protected const string TagsPath = "Tags";

        protected const string TagSearchString = "Tags.Name";

        protected const string BarcodePath = "Barcodes";
        protected const string BarcodeSearchString = "Barcodes.ValueLC";

        /// <summary>
        /// Adds one must terms clause on Id per filter, so a document must be in every filter's id
        /// list. NEST treats a terms query with no terms as conditionless and drops it, which would
        /// widen the results. Substituting {0} keeps the clause, and it then matches only a
        /// document with Id 0.
        /// </summary>
        public void GenerateNestedFilterData(List<INestedFilter> nestedFilters)
        {
            foreach (var nestedFilter in nestedFilters)
            {
                var ids = nestedFilter.GetNestedSearchIds().Cast<object>().ToList();

                if (ids.Count == 0) ids = new List<object>() { 0 };

                AddTermsQuery("Id", ids);
            }
        }

        /// <summary>
        /// Loads the model, lets the subclass add its organization filter, and collects projection
        /// ids from the matching documents. It then unions in every nested filter's ids. Union
        /// removes duplicates: local ids [1,2] and filter ids [2,3] give [1,2,3].
        /// </summary>
        public IEnumerable<long> GetNestedFilterIds(SearchViewModel searchData, long orgId)
        {
            InitializeVariables(searchData);
            InitialFilterDefinition(orgId);

            var nestedIds = GetLocalNestedFilterIds();

            foreach (var nestedFilter in _nestedFilters)
            {
                nestedIds = nestedIds.Union(nestedFilter.GetNestedSearchIds()).ToList();
            }

            return nestedIds;
        }

        /// <summary>
        /// Keep-alive for point-in-time contexts opened by GetPointInTime, using the Elasticsearch
        /// time unit for ten minutes.
        /// </summary>
        private const string PitTTL = "10m";
        /// <summary>
        /// Request built by the latest PerformSearchEx call and sent by PerformSearch and
        /// PerformSearchAsync right after.
        /// </summary>
        private SearchRequest searchRequest;

        /// <summary>
        /// Runs the current filters with only NestedProjectionProperty in the source and returns
        /// the flattened values of that property from up to MaxRelatedFilterReturn documents.
        /// Custom and static field clauses are added first, so they narrow which documents
        /// contribute ids.
        /// </summary>
        private List<long> GetLocalNestedFilterIds()
        {
            if (_model.DynamicFields != null) AddCustomFormQuery();
            if (_model.StaticFields != null) AddStaticFieldQuery();

            // With should clauses present, at least one must match, which makes orQuery an OR
            // group that is required. With none, 0 avoids requiring a match from an empty list.
            int minShouldMatchCount = _queryContainer.orQuery.Count > 0 ? 1 : 0;

            var request = new SearchRequest(typeof(TViewModel))
            {
                Source = new Nest.SourceFilter
                {
                    Includes = NestedProjectionProperty
                },
                Query = new BoolQuery()
                {
                    MinimumShouldMatch = minShouldMatchCount,
                    Should = _queryContainer.orQuery.ToArray(),
                    Must = _queryContainer.andQuery.ToArray(),
                    MustNot = _queryContainer.notQuery.ToArray()
                },
                Size = MaxRelatedFilterReturn
            };

            var result = _client.Search<TViewModel>(request);
            // The property is looked up on TViewModel by name and read by reflection, so
            // NestedProjectionProperty has to name a real public property.
            var prop = typeof(TViewModel).GetProperty(NestedProjectionProperty);

            if(prop == null)
            {
                throw new Exception($"Property {NestedProjectionProperty} not found");
            }

            // Each document's property value must be an ICollection<long>. A null or any other
            // type becomes null through the as cast, and SelectMany cannot enumerate it.
            return result.Documents.SelectMany(i => prop.GetValue(i) as ICollection<long>).ToList();
        }

        /// <summary>
        /// Sets the per-search state. _queryContainer is left as it is, so clauses from earlier
        /// calls remain unless ResetQueryContainer ran.
        /// </summary>
        private void InitializeVariables(SearchViewModel model, IEnumerable<string> hiddenFields = null)
        {
            _model = model;
            this.hiddenFields = hiddenFields;
            _nestedFilters = _nestedFilterBuilder.CreateBase(model);
        }
        /// <summary>
        /// The Add* helpers differ only in the target list (and/or/not) and in single-value
        /// TermQuery versus multi-value TermsQuery. A terms query matches when the field equals any
        /// listed value.
        /// </summary>
        protected void AddTermQuery(string fieldName, object value)
        {
            _queryContainer.andQuery.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }
        protected void AddTermNotQuery(string fieldName, object value)
        {
            _queryContainer.notQuery.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }
        protected void AddTermOrQuery(string fieldName, object value)
        {
            _queryContainer.orQuery.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }
        protected void AddTermsQuery(string fieldName, IEnumerable<object> value)
        {
            _queryContainer.andQuery.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }
        protected void AddTermsNotQuery(string fieldName, IEnumerable<object> value)
        {
            _queryContainer.notQuery.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }
        protected void AddTermsOrQuery(string fieldName, IEnumerable<object> value)
        {
            _queryContainer.orQuery.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }

        /// <summary>
        /// Returns false and adds nothing when the field or the id set is missing or empty.
        /// Otherwise an Equal criteria requires the field to be one of the ids and any other
        /// criteria excludes them: ids {4,7} with Equal add must terms [4,7] on fieldName. Ids are
        /// boxed because TermsQuery takes objects.
        /// </summary>
        protected bool OfficesFilterDefinition(
            ICollection<long> selectedOfficeIds,
            StaticField officeField, string fieldName)
        {
            if (officeField is null || selectedOfficeIds is null || selectedOfficeIds.Count <= 0)
                return false;

            var offList = new List<object>();
            foreach (var officeId in selectedOfficeIds)
            {
                offList.Add(officeId);
            }

            if (officeField.SearchCriteria == (int)FormSearchTypes.Equal)
                AddTermsQuery(fieldName, offList);
            else
                AddTermsNotQuery(fieldName, offList);

            return true;
        }
        /// <summary>
        /// Builds one bool clause with a should term per field and minimum_should_match 1, so a
        /// document passes when any of the fields equals orgId. For fields A and B this gives A =
        /// orgId OR B = orgId. It starts a fresh bool group, so any earlier staged bool clauses are
        /// discarded.
        /// </summary>
        protected void OrganizationFilterDefinitionOr(long orgId, IEnumerable<string> fieldNames)
        {
            StartNewNestedBool();

            foreach (var fieldName in fieldNames)
            {
                AddNestedOrTermBool(fieldName, orgId);
            }

            FinishNestedBool();
        }

        /// <summary>
        /// A match requires LocationId to be in the list; otherwise documents with any of those
        /// locations are excluded.
        /// </summary>
        protected void CreateLocationFilter(List<long> locationIdsArray, bool isLookingForMatch)
        {
            if (isLookingForMatch)
            {
                AddTermsQuery(LocationIdString, locationIdsArray.Cast<object>());
            }
            else
            {
                AddTermsNotQuery(LocationIdString, locationIdsArray.Cast<object>());
            }
        }

        /// <summary>
        /// Builds the list of fields to exclude from the elastic search source data.
        /// </summary>
        /// <param name="hiddenFields"></param>
        /// <returns></returns>
        protected Fields GetFieldsToExcludeFromSource(IEnumerable<string> hiddenFields)
        {
            // No hidden fields means an empty exclude list, so the full source is returned.
            if (hiddenFields is null)
            {
                return new Field[] { };
            }

            var fields = new Field[hiddenFields.Count()];
            int i = 0;

            foreach (var fieldName in hiddenFields)
            {
                fields[i] = new Field(fieldName);
                i++;
            }

            return fields;
        }

        /// <summary>
        /// Synchronous search. Unlike PerformSearchAsync it leaves TrackTotalHits unset, so the
        /// reported total follows the server's default hit tracking.
        /// </summary>
        protected ISearchResponse<TViewModel> PerformSearch(
            SearchViewModel model,
            IEnumerable<string> hiddenFields = null)
        {
            InitializeVariables(model, hiddenFields);
            PerformSearchEx();

            return _client.Search<TViewModel>(searchRequest);
        }

        protected async Task<ISearchResponse<TViewModel>> PerformSearchAsync(
            SearchViewModel model,
            IEnumerable<string> hiddenFields)
        {
            InitializeVariables(model, hiddenFields);
            PerformSearchEx();
            // Asks Elasticsearch to count every matching hit, so the reported total is exact and
            // not capped at the default tracking limit.
            searchRequest.TrackTotalHits = true;

            return await _client.SearchAsync<TViewModel>(searchRequest);
        }

        /// <summary>
        /// Opens a point-in-time context on this instance's index that is kept alive for PitTTL and
        /// returns its id.
        /// </summary>
        protected async Task<string> GetPointInTime()
        {
            var res = await _client.OpenPointInTimeAsync(new OpenPointInTimeDescriptor(Indices.Index(indexName))
                .KeepAlive(PitTTL));

            return res.Id;
        }

        /// <summary>
        /// Adds clauses in a fixed order (nested filter ids, custom form fields, static fields),
        /// then builds the request and applies scrolling. The organization filter is not added
        /// here. Scrolling without ScrollTimeOut throws ArgumentException before any request is
        /// sent.
        /// </summary>
        private void PerformSearchEx()
        {
            GenerateNestedFilterData(_nestedFilters);

            if (_model.DynamicFields != null &&
                _model.DynamicFields.Any())
                AddCustomFormQuery();

            // StaticFields must be non-null here; only DynamicFields is null-checked.
            if (_model.StaticFields.Any())
                AddStaticFieldQuery();

            searchRequest = CreateSearchRequest(hiddenFields);

            if (!string.IsNullOrWhiteSpace(_model.ThenOrderBy) &&
                _model.ThenOrderByAsc != null)
                searchRequest.Sort.Add(GetSortField(_model.ThenOrderBy, _model.ThenOrderByAsc.Value));

            if (_model.UseScroll)
            {
                if (string.IsNullOrEmpty(_model.ScrollTimeOut))
                {
                    throw new ArgumentException("'ScrollTimeOut' parameter missing while 'UseScroll' mode 'Enabled'");
                }

                // Setting Scroll makes the response carry a scroll id, which later calls pass back
                // through PerformSearchScroll.
                searchRequest.Scroll = new Time(_model.ScrollTimeOut);
            }
        }

        /// <summary>
        /// Pages are one-based: PageNumber 3 with PageSize 25 gives From 50 and Size 25. PageNumber
        /// 0 would give a negative From.
        /// </summary>
        private SearchRequest CreateSearchRequest(IEnumerable<string> hiddenFields)
        {
            int minShouldMatchCount = _queryContainer.orQuery.Count > 0 ? 1 : 0;

            var searchRequest = new SearchRequest(typeof(TViewModel))
            {
                Source = new Nest.SourceFilter
                {
                    Excludes = GetFieldsToExcludeFromSource(hiddenFields)
                },
                Query = new BoolQuery()
                {
                    MinimumShouldMatch = minShouldMatchCount,
                    Should = _queryContainer.orQuery.ToArray(),
                    Must = _queryContainer.andQuery.ToArray(),
                    MustNot = _queryContainer.notQuery.ToArray()
                },
                Sort = new List<ISort>
                {
                    GetSortField(_model.OrderBy, _model.OrderByAsc)
                },
                From = (_model.PageNumber - 1) * _model.PageSize,
                Size = _model.PageSize
            };

            if (!string.IsNullOrWhiteSpace(_model.ThenOrderBy) && _model.ThenOrderByAsc != null)
                searchRequest.Sort.Add(GetSortField(_model.ThenOrderBy, _model.ThenOrderByAsc.Value));

            return searchRequest;
        }

        /// <summary>
        /// Turns the groups into nested bools: each level requires one match among its own clauses
        /// (should with minimum 1) and must also satisfy the next level. Groups [[a,b],[c]] give (a
        /// OR b) AND c. The list needs at least one group because lst[0] is read directly.
        /// </summary>
        private QueryContainer BuildGlobalQuery(List<List<QueryContainer>> lst)
        {
            return new BoolQuery()
            {
                MinimumShouldMatch = 1,
                Should = lst[0],
                Must = BuildGlobalQueryInt(lst)
            };
        }

        /// <summary>
        /// At the last level it returns null, which leaves the innermost Must unset and ends the
        /// recursion.
        /// </summary>
        private List<QueryContainer> BuildGlobalQueryInt(List<List<QueryContainer>> lst, int level = 1)
        {
            if (lst.Count == level)
            {
                return null;
            }
            else
                return new List<QueryContainer>
                {
                    new BoolQuery()
                    {
                        MinimumShouldMatch = 1,
                        Should = lst[level],
                        Must = BuildGlobalQueryInt(lst, level + 1)
                    }
                };
        }

        /// <summary>
        /// Combines only the must clauses already in _queryContainer with the AND-of-ORs global
        /// query; should and must-not clauses in the container are not used. Paging here is
        /// zero-based: pageNumber 2 with pageSize 20 gives From 40.
        /// </summary>
        protected async Task<ISearchResponse<TViewModel>> PerformSearchGlobal(
            string orderBy,
            bool orderByAsc,
            List<List<QueryContainer>> paramList,
            IEnumerable<string> hiddenFields,
            int pageNumber,
            int pageSize)
        {
            SearchRequest searchRequest = new SearchRequest(typeof(TViewModel))
            {
                Source = new Nest.SourceFilter
                {
                    Excludes = GetFieldsToExcludeFromSource(hiddenFields)
                },

                Query = new BoolQuery()
                {
                    Must = new List<QueryContainer>()
                    {
                        new BoolQuery()
                        {
                            Must = _queryContainer.andQuery.ToArray()
                        },
                        BuildGlobalQuery(paramList)
                    }
                },
                Sort = new List<ISort>
                {
                    GetSortField(orderBy, orderByAsc)
                },
                From = (pageSize) * (pageNumber),
                Size = pageSize
            };

            return await _client.SearchAsync<TViewModel>(searchRequest);
        }

        /// <summary>
        /// An empty ScrollId starts a new search through PerformSearchAsync with no hidden fields.
        /// Any other id, including null, since null is not equal to string.Empty, continues that
        /// scroll with the model's timeout.
        /// </summary>
        protected async Task<ISearchResponse<TViewModel>> PerformSearchScroll(SearchViewModel model)
        {
            if (model.UseScroll && string.IsNullOrEmpty(model.ScrollTimeOut))
                new ArgumentException("ScrollTimeOut parameter missing!");

            if (model.ScrollId == string.Empty)
            {
                return await PerformSearchAsync(model, null); // Default page, scroll id unknown
            }
            else
            {
                ScrollRequest scrollSearchRequest = new ScrollRequest(model.ScrollId, new Time(model.ScrollTimeOut));
                return await _client.ScrollAsync<TViewModel>(scrollSearchRequest);
            }
        }

        /// <summary>
        /// Same flow as PerformSearchScroll: an empty ScrollId runs the first search, and any other
        /// value continues the scroll.
        /// </summary>
        protected async Task<ISearchResponse<TViewModel>> PerformSearchScrollAsync(SearchViewModel model)
        {
            if (model.UseScroll && string.IsNullOrEmpty(model.ScrollTimeOut))
                new ArgumentException("ScrollTimeOut parameter missing!");

            if (model.ScrollId == string.Empty)
            {
                return await PerformSearchAsync(model, null); // Default page, scroll id unknown
            }
            else
            {
                ScrollRequest scrollSearchRequest = new ScrollRequest(model.ScrollId, new Time(model.ScrollTimeOut));
                return await _client.ScrollAsync<TViewModel>(scrollSearchRequest);
            }
        }

        /// <summary>
        /// Office, people, custody-org, from-org and regardless-of-office selections and
        /// saved-search entries are not turned into clauses here. Every other field is dispatched
        /// by its SearchCriteria to a matching static field type, along with whether its name is
        /// listed in StringPropertyNames.
        /// </summary>
        private void AddStaticFieldQuery()
        {
            var queryTypes = _eSQueryTypesBuilder.CreateStaticFieldTypes();

            foreach (var field in _model.StaticFields)
            {
                if (field.FieldName == StringConstants.OfficeSelectionName
                    || field.FieldName == "PeopleIds"
                    || field.FieldName == StringConstants.CustodyOrgSelectionName
                    || field.FieldName == StringConstants.FromOrgSelectionName
                    || field.FieldName == StringConstants.SearchRegardlessOfOffice)
                    continue;

                if (field.FieldName.StartsWith(SavedSearchIdPrefix)) continue;

                var fieldData = ConvertToStaticFieldType(field);
                queryTypes[(FormSearchTypes)field.SearchCriteria].CreateQuery(_queryContainer, field, _model, fieldData, StringPropertyNames.Contains(field.FieldName));
            }
        }

        /// <summary>
        /// Maps a form's stored field name to its indexed name through FormEsMaps. It returns null
        /// when there is no mapping, and SingleOrDefault throws when the same stored name maps more
        /// than once.
        /// </summary>
        private string GetFormFieldNameES(Form form, string fieldNameMongo)
        {
            return form.FormEsMaps.SingleOrDefault(i =>
                i.FieldNameMongo == fieldNameMongo)?
                .FieldNameES;
        }

        /// <summary>
        /// The lists are replaced, not cleared, because a finished NestedQuery keeps references to
        /// them; clearing would empty clauses that were already added.
        /// </summary>
        private void StartNewNestedQuery()
        {
            _nestedQueries = new List<QueryContainer>();
            _nestedNotQueries = new List<QueryContainer>();
            _nestedOrQueries = new List<QueryContainer>();
        }

        /// <summary>
        /// Wraps the staged clauses into one nested query on the given path (form data by default)
        /// and appends it as a top-level must. minimum_should_match is 1 only when should clauses
        /// were staged.
        /// </summary>
        private void FinishNestedQuery(string path = FormDataString)
        {
            var minShouldMatchCount = _nestedOrQueries.Count > 0 ? 1 : 0;

            _queryContainer.andQuery.Add(new NestedQuery()
            {
                Query = new BoolQuery()
                {
                    Must = _nestedQueries,
                    MustNot = _nestedNotQueries,
                    Should = _nestedOrQueries,
                    MinimumShouldMatch = minShouldMatchCount
                },
                Path = path
            });
        }

        protected void AddNestedAndTermQuery(string fieldName, object value)
        {
            _nestedQueries.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }

        protected void AddNestedOrTermQuery(string fieldName, object value)
        {
            _nestedOrQueries.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }

        protected void AddNestedNotTermQuery(string fieldName, object value)
        {
            _nestedNotQueries.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }

        /// <summary>
        /// New list instances for the same reason as in StartNewNestedQuery: a finished bool holds
        /// references to the previous lists.
        /// </summary>
        protected void StartNewNestedBool()
        {
            _nestedBool = new List<QueryContainer>();
            _nestedNotBool = new List<QueryContainer>();
            _nestedOrBool = new List<QueryContainer>();
        }

        /// <summary>
        /// Unlike FinishNestedQuery this appends a plain bool, so its clauses test top-level fields
        /// and not nested objects.
        /// </summary>
        protected void FinishNestedBool()
        {
            var minShouldMatchCount = _nestedOrBool.Count > 0 ? 1 : 0;

            _queryContainer.andQuery.Add(new BoolQuery()
            {
                Must = _nestedBool,
                MustNot = _nestedNotBool,
                Should = _nestedOrBool,
                MinimumShouldMatch = minShouldMatchCount
            });
        }

        protected void AddNestedAndTermBool(string fieldName, object value)
        {
            _nestedBool.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }

        protected void AddNestedOrTermBool(string fieldName, object value)
        {
            _nestedOrBool.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }

        protected void AddNestedNotTermBool(string fieldName, object value)
        {
            _nestedNotBool.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value,
            });
        }

        protected void AddNestedAndTermsBool(string fieldName, IEnumerable<object> value)
        {
            _nestedBool.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }

        protected void AddNestedOrTermsBool(string fieldName, IEnumerable<object> value)
        {
            _nestedOrBool.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }

        protected void AddNestedNotTermsBool(string fieldName, IEnumerable<object> value)
        {
            _nestedNotBool.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }

        /// <summary>
        /// Builds one nested query per form. Because the form id term and that form's field clauses
        /// sit in the same nested bool, they must all match the same form data entry. Form 5 with
        /// fields A and B gives nested{FormId = 5 AND A AND B}. SearchJustForm fields and names
        /// missing from the cached form add nothing beyond the form id term.
        /// </summary>
        private void AddCustomFormQuery()
        {
            var queryTypes = _eSQueryTypesBuilder.CreateCustomFieldTypes();

            if (_model.DynamicFields != null)
            {
                foreach (var formFields in _model.DynamicFields.GroupBy(x => x.FormId))
                {
                    StartNewNestedQuery();

                    CustomFormCache customForm = _dataCache.GetFormCustomFields(formFields.Key);

                    AddNestedAndTermQuery(FormDataString + "." + FormIdString, formFields.Key);

                    foreach (var searchField in formFields)
                    {
                        if (searchField.SearchJustForm) continue;

                        var field = customForm.CustomFormItems.SingleOrDefault(i => i.Name == searchField.Name);
                        if (field == null) continue;



                        var fieldEsName = FormDataString + "." + GetFormFieldNameES(customForm.Form, searchField.Name);

                        // The field type gets both the top-level container and the nested must and
                        // must-not lists, so it can place its clauses in either place.
                        queryTypes[(FormSearchTypes)searchField.SearchCriteria].CreateQuery(_queryContainer, _nestedQueries, _nestedNotQueries, searchField, _model, fieldEsName, field);
                    }

                    FinishNestedQuery();
                }
            }
        }

        /// <summary>
        /// Applies the same filters as a search, including the subclass organization filter, then
        /// returns a count or a numeric aggregate. For a non-zero formId the stored field name is
        /// mapped to its indexed name first, and a missing mapping returns 0. DynamicFields and
        /// StaticFields must both be non-null. Any function without a case also returns 0.
        /// </summary>
        public async Task<double> PerformESCalculation(
            SearchViewModel model,
            long orgId,
            StatisticsAggregateFunctionsEnum functionId,
            long formId,
            string formFieldName)
        {
            StaticField officeField = model.StaticFields.FirstOrDefault(s => s.FieldName == StringConstants.OfficeSelectionName);

            InitializeVariables(model);
            GenerateNestedFilterData(_nestedFilters);
            InitialFilterDefinition(orgId);

            if (_model.DynamicFields.Any()) AddCustomFormQuery();
            if (_model.StaticFields.Any()) AddStaticFieldQuery();
            var minShouldMatchCount = _queryContainer.orQuery.Count > 0 ? 1 : 0;

            var fieldESName = string.Empty;
            if (formId != 0)
            {
                var form = _dataCache.GetFormCustomFields(formId);
                var fieldSearchEs = form.Form.FormEsMaps.SingleOrDefault(i => i.FieldNameMongo == formFieldName);
                if (fieldSearchEs == null)
                {
                    return 0;
                }

                fieldESName = fieldSearchEs.FieldNameES;
            }

            switch (functionId)
            {
                case StatisticsAggregateFunctionsEnum.Count:

                    return await PerformCount(minShouldMatchCount);

                case StatisticsAggregateFunctionsEnum.Min:
                    return await PerformMinAggregate(formId, fieldESName, minShouldMatchCount);

                case StatisticsAggregateFunctionsEnum.Max:

                    return await PerformMaxAggregate(formId, fieldESName, minShouldMatchCount);

                case StatisticsAggregateFunctionsEnum.Sum:
                    return await PerformSumAggregate(formId, fieldESName, minShouldMatchCount);

                case StatisticsAggregateFunctionsEnum.Average:
                    return await PerformAverageAggregate(formId, fieldESName, minShouldMatchCount);



                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Count ignores the form and field arguments, so 0 and an empty name are passed; the count
        /// fits a double exactly and is cast back to long.
        /// </summary>
        protected async Task<long> PerformESCalculationCountBasic(SearchViewModel model, long orgId)
        {
            return (long)await PerformESCalculation(model, orgId, StatisticsAggregateFunctionsEnum.Count, 0, string.Empty);
        }

        /// <summary>
        /// The only place the top-level clause lists are cleared; staged nested lists are
        /// untouched.
        /// </summary>
        protected void ResetQueryContainer()
        {
            _queryContainer = new ElasticQueryContainer();
        }

        /// <summary>
        /// Counts the top-level documents matching the accumulated bool query, without fetching any
        /// hits.
        /// </summary>
        private async Task<double> PerformCount(int minShouldMatchCount)
        {
            var countRequest = new CountRequest(typeof(TViewModel))
            {
                Query = new BoolQuery()
                {
                    MinimumShouldMatch = minShouldMatchCount,
                    Should = _queryContainer.orQuery.ToArray(),
                    Must = _queryContainer.andQuery.ToArray(),
                    MustNot = _queryContainer.notQuery.ToArray()
                }
            };

            var countResponse = await _client.CountAsync(countRequest);

            return countResponse.Count;
        }



        /// <summary>
        /// The minimum of the form field inside the requested form's bucket. A missing bucket or
        /// empty aggregation gives 0, the same as a real minimum of 0.
        /// </summary>
        private async Task<double> PerformMinAggregate(
            long formId,
            string fieldESName,
            int minShouldMatchCount)
        {
            var aggregation = new MinAggregation(FormValueString, FormDataString + "." + fieldESName);

            var formIdBucket = await GetFormDataAggregation(aggregation, formId, minShouldMatchCount);

            var minAggregation = formIdBucket?.Min(FormValueString);

            var min = minAggregation?.Value;

            return min.GetValueOrDefault();
        }

        /// <summary>
        /// Same pattern as the minimum, using a max aggregation; a missing bucket or value also
        /// yields 0.
        /// </summary>
        private async Task<double> PerformMaxAggregate(
            long formId,
            string fieldESName,
            int minShouldMatchCount)
        {
            var aggregation = new MaxAggregation(FormValueString, FormDataString + "." + fieldESName);

            var formIdBucket = await GetFormDataAggregation(aggregation, formId, minShouldMatchCount);

            var maxAggregation = formIdBucket?.Max(FormValueString);

            var max = maxAggregation?.Value;

            return max.GetValueOrDefault();
        }

        /// <summary>
        /// Sum of the form field within the form's bucket; a missing bucket yields 0.
        /// </summary>
        private async Task<double> PerformSumAggregate(
            long formId,
            string fieldESName,
            int minShouldMatchCount)
        {
            var aggregation = new SumAggregation(FormValueString, FormDataString + "." + fieldESName);

            var formIdBucket = await GetFormDataAggregation(aggregation, formId, minShouldMatchCount);

            var sumAggregation = formIdBucket?.Sum(FormValueString);

            var sum = sumAggregation?.Value;

            return sum.GetValueOrDefault();
        }

        /// <summary>
        /// Average of the form field within the form's bucket; a missing bucket or value yields 0.
        /// </summary>
        private async Task<double> PerformAverageAggregate(
            long formId,
            string fieldESName,
            int minShouldMatchCount)
        {
            var aggregation = new AverageAggregation(FormValueString, FormDataString + "." + fieldESName);

            var formIdBucket = await GetFormDataAggregation(aggregation, formId, minShouldMatchCount);

            var avgAggregation = formIdBucket?.Average(FormValueString);

            var avg = avgAggregation?.Value;

            return avg.GetValueOrDefault();
        }

        /// <summary>
        /// Nests three aggregations: a nested aggregation into form data, then terms by form id,
        /// then the metric, and runs them with the current query. The metric covers every form data
        /// entry of the matching documents that has this form id, not only the entries that matched
        /// a nested clause.
        /// </summary>
        private async Task<KeyedBucket<string>> GetFormDataAggregation(
            AggregationDictionary aggregation,
            long formId,
            int minShouldMatchCount)
        {
            var terms = new AggregationDictionary {
                    {
                        FormIdString,
                        new TermsAggregation(FormIdString)
                        {
                            Field = FormDataString + "." + FormIdString,
                            Aggregations = aggregation
                        }
                    }
                };

            var aggs = new AggregationDictionary {
                    {
                        FormDataString,
                        new NestedAggregation(FormDataString)
                        {
                            Path = FormDataString,
                            Aggregations = terms
                        }
                    }
                };



            // Only Id is kept in the source, because the caller reads just the aggregation and not
            // the hits.
            var countRequest = new SearchRequest(typeof(TViewModel))
            {
                Source = new Nest.SourceFilter
                {
                    Includes = new Field[] { "Id" }
                },
                Query = new BoolQuery()
                {
                    MinimumShouldMatch = minShouldMatchCount,
                    Should = _queryContainer.orQuery.ToArray(),
                    Must = _queryContainer.andQuery.ToArray(),
                    MustNot = _queryContainer.notQuery.ToArray()
                },

                Aggregations = aggs
            };

            var response = await _client.SearchAsync<TViewModel>(countRequest);

            var formAggregation = response
                        .Aggregations
                        .Nested(FormDataString);
            var formIds = formAggregation
                        .Terms(FormIdString);

            // Terms buckets are keyed by string, so form 12 is looked up as "12"; no bucket gives
            // null.
            return formIds?
                    .Buckets?
                    .FirstOrDefault(b => b.Key == formId.ToString());
        }

        /// <summary>
        /// Loads forms owned by the organization or shared, for the model type, takes each form's
        /// cached custom fields and keeps only the listed field types for global search.
        /// </summary>
        private async Task<List<CustomFormCache>> GetFormFieldsForGlobalSearch(
            TrackerContext db,
            long orgId,
            ModelType modelType)
        {
            var forms = await db.Forms
                    .Where(x =>
                        (x.OrganizationId == orgId || x.IsSharedForm) &&
                        x.ModelTypeId == (int)modelType
                        ).ToListAsync();

            List<CustomFormCache> formsToReturn = new List<CustomFormCache>();

            foreach (var form in forms)
            {
                var formCached = _dataCache.GetFormCustomFields(form.Id);
                formCached.CustomFormItems = formCached.CustomFormItems.Where(
                        x => x.Type == "text"
                        || x.Type == "email"
                        || x.Type == "textarea"
                        || x.Type == "radiobuttonlist"
                        || x.Type == "selectlist"
                        || x.Type == "checkboxlist"
                        || x.Type == "dropdowntypeahead"
                        || x.Type == "user"
                        || x.Type == "person"
                        || x.Type == "date"
                        || x.Type == "number"
                        || x.Type == "checkbox"
                    ).ToList();

                formsToReturn.Add(formCached);
            }

            return formsToReturn;
        }



        /// <summary>
        /// Builds one nested should query over form data with a clause per searchable field, chosen
        /// by the prefix of its indexed name. Object, Date and Double fields get a typed term only
        /// when the search text parses, so "abc" adds none for them. Bool fields use the checkbox
        /// form ids, CheckBoxList fields prefix-match their Name subfield, and the rest use a
        /// phrase prefix. With only should clauses, at least one must match.
        /// </summary>
        protected async Task<QueryContainer> GetFormFieldsForGlobalSearch(
            TrackerContext db,
            long orgId,
            string searchString,
            ModelType modelType,
            List<long> checkBoxFormIds)
        {
            var forms = await GetFormFieldsForGlobalSearch(db, orgId, modelType);

            List<QueryContainer> result = new List<QueryContainer>();

            foreach (var form in forms)
            {
                foreach (var formField in form.CustomFormItems)
                {
                    var formFieldEs = form.Form.FormEsMaps.SingleOrDefault(x => x.FieldNameMongo == formField.Name)?.FieldNameES;
                    if (formFieldEs == null) continue;

                    var formFieldNameES = FormDataString + "." + formFieldEs;

                    QueryContainer query = null;

                    if (formFieldEs.StartsWith("Object"))
                    {
                        if (long.TryParse(searchString, out long search))
                        {
                            query = SetTermQueryForGlobalSearch(formFieldNameES, search);
                        }
                    }
                    else if (formFieldEs.StartsWith("Date"))
                    {
                        if (DateTime.TryParse(searchString, out DateTime search))
                        {
                            query = SetTermQueryForGlobalSearch(formFieldNameES, search);
                        }
                    }
                    else if (formFieldEs.StartsWith("Double"))
                    {
                        if (double.TryParse(searchString, out double search))
                        {
                            query = SetTermQueryForGlobalSearch(formFieldNameES, search);
                        }
                    }
                    else if (formFieldEs.StartsWith("Bool"))
                    {
                        // Bool fields ignore the search text; they match when the field is true on
                        // a form whose checkbox label matched, via GetSearchCheckBoxFormIds. Each
                        // form id becomes field = true AND FormId = id, and the forms are ORed.
                        if (checkBoxFormIds.Any())
                        {
                            string formIdEs = FormDataString + "." + FormIdString;

                            var must = new List<QueryContainer>();

                            foreach (var formId in checkBoxFormIds)
                            {
                                var formQuery = new QueryContainer(new BoolQuery
                                {
                                    Must = new List<QueryContainer>
                                    {
                                        SetTermQueryForGlobalSearch(formFieldNameES, true),
                                        SetTermQueryForGlobalSearch(formIdEs, formId)
                                    }
                                });

                                must.Add(formQuery);
                            }

                            query = new BoolQuery { Should = must };
                        }
                    }
                    else if (formFieldEs.StartsWith("CheckBoxList"))
                    {
                        formFieldNameES += ".Name";
                        query = SetQueryForGlobalSearch(formFieldNameES, searchString);
                    }
                    else
                    {
                        query = SetQueryForGlobalSearch(formFieldNameES, searchString);
                    }

                    if (query != null) result.Add(query);
                    query = null;
                }
            }

            return new NestedQuery()
            {
                Query = new BoolQuery
                {
                    Should = result
                },
                Path = FormDataString
            };
        }

        /// <summary>
        /// Optional hooks with neutral defaults: no custody-org or from-org field and user id -1.
        /// SetUserId does nothing in the base.
        /// </summary>
        protected virtual StaticField CustodyOrgFilterField => null;
        protected virtual StaticField FromOrgFilterField => null;
        protected virtual long UserId => -1;

        public virtual void SetUserId(long userId)
        {
        }

        /// <summary>
        /// Must name a property of TViewModel that holds an ICollection&lt;long&gt;;
        /// GetLocalNestedFilterIds reads it by reflection.
        /// </summary>
        protected abstract string NestedProjectionProperty { get; }

        /// <summary>
        /// Called by GetNestedFilterIds and PerformESCalculation after InitializeVariables, so
        /// _model is already set when the subclass adds its organization clauses.
        /// </summary>
        protected abstract void InitialFilterDefinition(long selectedOrgId);

        /// <summary>
        /// Joins the search strings with spaces, ["fire","safe"] into "fire safe". The database
        /// query keeps active organization forms whose lowercased schema text contains that phrase.
        /// The parsed schema then confirms that a non-deleted checkbox label contains it.
        /// </summary>
        protected async Task<List<long>> GetSearchCheckBoxFormIds(
            string[] searchStrings,
            long orgId,
            ModelType modelType,
            TrackerContext db)
        {
            var forms = await db.OrganizationForms
                    .Include(x => x.Form)
                    .Where(x =>
                        x.IsActive &&
                        x.OrganizationId == orgId &&
                        x.Form.ModelTypeId == (int)modelType &&
                        x.Form.Schema.ToLower().Contains(string.Join(' ', searchStrings))
                        ).Select(x => x.Form).ToListAsync();

            var formIds = new List<long>();

            foreach (var f in forms)
            {
                var schema = _jsonConverter.ConvertToCustomFormItemList(f.Schema);

                if (schema.Any(x => x.IsDeleted == false
                    && x.Type == "checkbox"
                    && x.DisplayName.ToLower().Contains(string.Join(' ', searchStrings))))
                {
                    formIds.Add(f.Id);
                }
            }

            return formIds;
        }

        /// <summary>
        /// Public search operations for subclasses; each returns rows together with a total, and
        /// the scroll variant also returns a string.
        /// </summary>
        public abstract Tuple<List<TViewModelList>, long> PerformSearch(SearchViewModel model, long orgId);

        public abstract Task<Tuple<List<TViewModelList>, long>> PerformSearchAsync(SearchViewModel model, long orgId);

        public abstract Task<Tuple<List<TViewModelList>, long, string>> PerformSearchScroll(
            SearchViewModel model,
            long orgId);

        public abstract Task<Tuple<List<TViewModelList>, long>> PerformSearchGlobal(
            string[] searchStrings,
            long orgId,
            List<long> officeIds,
            TrackerContext db,
            int pageNumber,
            int pageSize,
            string orderBy,
            bool orderByAsc);

        private const int GlobalDocumentCount = 10;

        /// <summary>
        /// Barcode lookups are scoped by organization and office and return raw responses typed to
        /// ItemViewModelES, whatever TViewModel is.
        /// </summary>
        public abstract Task<ISearchResponse<ItemViewModelES>> PerformBarcodeGuidSearch<T>(
            long orgId,
            long officeId,
            List<Guid> barcodeGuids,
            int scanBatchSize);

        public abstract Task<ISearchResponse<ItemViewModelES>> PerformBarcodesSearch<T>(
            long orgId,
            long officeId,
            IEnumerable<string> barcodeList,
            int scanBatchSize);

        /// <summary>
        /// Static field holding the office selection, supplied by each subclass.
        /// </summary>
        protected abstract StaticField OfficeFilterField { get; }
    }
}
