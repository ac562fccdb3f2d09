/*
 * Builds Elasticsearch queries for one index from a search model and runs them through NEST as
 * paged searches, scroll searches or counts. Subclasses first add an organisation and office
 * filter with SetOfficesAndOrg, then call PerformSearchAsync, PerformESCalculation or
 * PerformSearchScroll. These store the model, split its static fields into groups with
 * CreateListGroups, and have CreateSearchTree put one container per group into the shared holder.
 * The request step then turns each container into a bool query through GetQueries, joins
 * and-containers as must and or-containers as should, and clears the holder. The model, hidden
 * fields and holder live on the instance and are read across these steps, so one call must finish
 * before the next starts on the same instance.
 */
using Core.Db.ElasticSearch;
using Core.Helpers.Automapper;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.V2.ESQueryTypes;
using Core.Helpers.Querying.ES.V2.ESQueryTypes.StaticFieldTypes;
using MoreLinq;
using Elasticsearch.Net;
using Microsoft.Extensions.Logging;
using Nest;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Field = Nest.Field;
using NestIndices = Nest.Indices;

namespace Core.Helpers.Querying.ES.V2
{
    /// <summary>
    /// TViewModel is the indexed document type that NEST deserialises; TViewModelList is the mapped
    /// result type returned by the abstract overrides.
    /// </summary>
    public abstract class EsQueryBuilderBaseV2<TViewModel, TViewModelList> : EsBase<TViewModel>, IEsQueryBuilderV2<TViewModelList>
        where TViewModel : class
    {
        protected readonly ILogger<IEsQueryBuilderV2<TViewModelList>> logger;
        private readonly IESQueryTypesBuilderV2 eSQueryTypesBuilderV2;
        private readonly IElasticSearchConfig esConfig;
        /// <summary>
        /// Queries collect in this holder during one call and are cleared once the request query is
        /// built, so each search on one instance starts from an empty holder.
        /// </summary>
        private readonly ElasticQueryContainerHolder queryContainerHolder = new ElasticQueryContainerHolder();
        /// <summary>
        /// Created once in the constructor with the settings for this index and reused for every
        /// request.
        /// </summary>
        private ElasticClient client;
        /// <summary>
        /// Model of the call in progress; set by PerformSearchAsync and PerformESCalculation and
        /// read while building the query, the sort and the paging.
        /// </summary>
        private SearchViewModelV2 model;
        /// <summary>
        /// Source fields left out of returned documents; null means nothing is excluded.
        /// </summary>
        private IEnumerable<string> hiddenFields;

        protected EsQueryBuilderBaseV2(IElasticSearchConfig esConfig,
        IDataCache dataCache,
        ILogger<IEsQueryBuilderV2<TViewModelList>> logger,
        IESQueryTypesBuilderV2 eSQueryTypesBuilderV2,
        IGetSortFieldHandler<TViewModel> sortFieldHandler,
        string indexName) : base(dataCache, sortFieldHandler)
        {
            this.esConfig = esConfig;
            this.logger = logger;
            this.eSQueryTypesBuilderV2 = eSQueryTypesBuilderV2;

            SetSettings(indexName);
        }

        private void SetSettings(string indexName)
        {
            // A null URI entry becomes an empty string, which the Uri constructor rejects with a
            // UriFormatException.
            var pool = new StaticConnectionPool(esConfig.ElasticSearchUri.Select(x => new Uri(x ?? "")));
            // DefaultFieldNameInferrer(p => p) keeps property names as written instead of NEST's
            // default camel casing, so the string field names given to the Add*Query helpers must
            // match the indexed names exactly. DisableDirectStreaming keeps the request and
            // response bytes buffered, which makes the bodies available to the debug callback
            // below.
            var connectionSettings = new ConnectionSettings(pool)
                .DefaultMappingFor<TViewModel>(m => m.IndexName(indexName))
                .DefaultFieldNameInferrer(p => p)
                .DisableDirectStreaming()
                .IncludeServerStackTraceOnError()
                .OnRequestCompleted(details =>
                {
                    Debug.WriteLine("### ES REQEUST ###");
                    if (details.RequestBodyInBytes != null)
                        Debug.WriteLine(Encoding.UTF8.GetString(details.RequestBodyInBytes));

                    Debug.WriteLine("### ES RESPONSE ###");
                    if (details.ResponseBodyInBytes != null)
                        Debug.WriteLine(Encoding.UTF8.GetString(details.ResponseBodyInBytes));
                });

            client = new ElasticClient(connectionSettings);
        }
        /// <summary>
        /// The first two helpers add a must clause to the container, and the Or variants add a
        /// should clause. GetQueries later requires at least one should clause to match whenever
        /// any exist.
        /// </summary>
        protected void AddTermQuery(ElasticQueryContainer queryContainer, string fieldName, object value)
        {
            queryContainer.andQuery.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value
            });
        }
        protected void AddTermsQuery(ElasticQueryContainer queryContainer, string fieldName, IEnumerable<object> value)
        {
            queryContainer.andQuery.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }
        protected void AddOrTermQuery(ElasticQueryContainer queryContainer, string fieldName, object value)
        {
            queryContainer.orQuery.Add(new TermQuery()
            {
                Field = fieldName,
                Value = value
            });
        }
        protected void AddOrTermsQuery(ElasticQueryContainer queryContainer, string fieldName, IEnumerable<object> value)
        {
            queryContainer.orQuery.Add(new TermsQuery()
            {
                Field = fieldName,
                Terms = value
            });
        }
        /// <summary>
        /// Adds one and-container that limits results to an organisation and a set of offices. With
        /// a secondary org field the id may match either field: orgId 7 gives should clauses on
        /// both fields, and at least one must match. An orgId of zero or less adds no org clause.
        /// When officeField is set, officeIds must not be null, because Cast throws on a null
        /// source.
        /// </summary>
        protected void SetOfficesAndOrg(long orgId, string orgField, List<long> officeIds, string officeField = null, string secondaryOrgField = null)
        {
            var boolQuery = new ElasticQueryContainer();
            if (orgId > 0)
            {
                if (string.IsNullOrWhiteSpace(secondaryOrgField))
                    AddTermQuery(boolQuery, orgField, orgId);
                else
                {
                    AddOrTermQuery(boolQuery, orgField, orgId);
                    AddOrTermQuery(boolQuery, secondaryOrgField, orgId);
                }
            }

            if (!string.IsNullOrWhiteSpace(officeField))
            {
                AddTermsQuery(boolQuery, officeField, officeIds.Cast<object>());
            }

            // Added to AndQueries, so it narrows the next request built; it must be called before
            // the search call, which clears the holder.
            queryContainerHolder.AndQueries.Add(boolQuery);
        }
        /// <summary>
        /// Turns hiddenFields into source excludes; when it is null, the empty array excludes
        /// nothing.
        /// </summary>
        protected Fields GetFieldsToExcludeFromSource()
        {
            if (hiddenFields == null)
            {
                return new Field[] { };
            }
            var filterSource = new Field[hiddenFields.Count()];
            var i = 0;
            foreach (var f in hiddenFields)
            {
                filterSource[i] = new Field(f);
                i++;
            }
            return filterSource;
        }
        /// <summary>
        /// Turns one container into a bool query, with orQuery as should and andQuery as must. It
        /// appends to the container's own lists, so it runs once per container before the holder is
        /// cleared.
        /// </summary>
        private QueryBase GetQueries(ElasticQueryContainer queryContainer)
        {
            var boolQuery = new BoolQuery();
            if (queryContainer.notOrQuery.Any())
            {
                // Each negated or-entry becomes its own must_not bool inside should, so a document
                // satisfies that branch when it lacks that one value.
                foreach (var x in queryContainer.notOrQuery)
                {
                    var insiderBool = new BoolQuery
                    {
                        MustNot = new List<QueryContainer>
                        {
                            x
                        }
                    };
                    queryContainer.orQuery.Add(insiderBool);
                }
            }
            boolQuery.Should = queryContainer.orQuery;
            // With any should clause at least one must match; left unset, Elasticsearch would
            // treat a should clause beside a non-empty must list as optional.
            if (queryContainer.orQuery.Count > 0)
            {
                boolQuery.MinimumShouldMatch = 1;
            }
            // All plain negations share one must_not bool added to must, so a document must match
            // none of them.
            if (queryContainer.notQuery.Any())
            {
                var insiderBool = new BoolQuery
                {
                    MustNot = queryContainer.notQuery
                };
                queryContainer.andQuery.Add(insiderBool);
            }

            boolQuery.Must = queryContainer.andQuery;

            return boolQuery;
        }
        /// <summary>
        /// Or-containers go into the top-level should, with a minimum of 1 when there are any, and
        /// and-containers go into must. The holder is cleared here so the next call starts empty.
        /// </summary>
        private SearchRequest CreateSearchRequest()
        {
            var orQueries = this.queryContainerHolder.OrQueries.Select(x => GetQueries(x)).ToList();
            var andQueries = this.queryContainerHolder.AndQueries.Select(x => GetQueries(x)).ToList();
            this.queryContainerHolder.OrQueries.Clear();
            this.queryContainerHolder.AndQueries.Clear();
            var minShouldMatchCount = orQueries.Any() ? 1 : 0;

            // Page numbers start at 1: PageNumber 3 with PageSize 20 gives From 40.
            var request = new SearchRequest(NestIndices.Index<TViewModel>())
            {
                Source = new Nest.SourceFilter { Excludes = GetFieldsToExcludeFromSource() },
                Query = new QueryContainer(
                    new BoolQuery
                    {
                        MinimumShouldMatch = minShouldMatchCount,
                        Should = orQueries.Select(x => new QueryContainer(x)),
                        Must = andQueries.Select(x => new QueryContainer(x)),
                    }),
                Sort = new List<ISort>() { GetSortField(model.OrderBy, model.OrderByAsc) },
                From = ((model.PageNumber - 1) * model.PageSize),
                Size = model.PageSize
            };
            // A secondary sort is added only when both its field name and its direction are given.
            if (!string.IsNullOrWhiteSpace(model.ThenOrderBy) && model.ThenOrderByAsc != null)
            {
                request.Sort.Add(GetSortField(model.ThenOrderBy, model.ThenOrderByAsc.Value));
            }
            // In scroll mode a missing timeout throws an ArgumentException before any request is
            // sent.
            if (model.UseScroll)
            {
                if (string.IsNullOrEmpty(model.ScrollTimeOut))
                {
                    throw new ArgumentException("'ScrollTimeOut' parameter missing while 'UseScroll' mode 'Enabled'");
                }
                request.Scroll = new Time(model.ScrollTimeOut);
            }
            return request;
        }

        /// <summary>
        /// Walks the fields from the end and splits them into runs of equal GroupWithPrevious. A
        /// run of flagged fields also takes the field just before it, which they group with, and is
        /// marked IsGrouped. Flags F,T,T,F,F give a grouped {0,1,2} and an ungrouped {3,4}. A
        /// single field, or a list whose flags are all equal, gives one ungrouped group; an empty
        /// list gives one empty group.
        /// </summary>
        public static List<GroupedFields> CreateListGroups(List<StaticFieldV2> fields)
        {
            var result = new List<GroupedFields>();
            if (fields.Count == 1)
            {
                result.Add(new GroupedFields() { Fields = new List<StaticFieldV2> { fields[0] } });
                return result;
            }
            if (fields.All(x => x.GroupWithPrevious) || fields.All(x => !x.GroupWithPrevious))
            {
                result.Add(new GroupedFields());
                result[0].Fields.AddRange(fields);
                return result;
            }
            int index = fields.Count - 1;
            bool isGrouped = fields[index].GroupWithPrevious;
            while (index >= 0)
            {
                var group = new GroupedFields();
                group.Fields.Add(fields[index--]);
                group.IsGrouped = isGrouped;
                while (index >= 0 && isGrouped == fields[index].GroupWithPrevious)
                {
                    group.Fields.Add(fields[index--]);
                }
                if (index >= 0 && isGrouped)
                {
                    group.Fields.Add(fields[index--]);
                }
                result.Add(group);
                if (index >= 0)
                    isGrouped = fields[index].GroupWithPrevious;
            }
            // The groups were filled back to front, so the inner lists and the outer list are both
            // reversed to restore the input order.
            result.ForEach(x => x.Fields.Reverse());
            result.Reverse();
            return result;
        }
        /// <summary>
        /// Turns the grouped static fields into one container per group, each placed in AndQueries
        /// or OrQueries. The model needs at least one static field, since the first field is read
        /// directly.
        /// </summary>
        private void CreateSearchTree()
        {
            var groupedFields = CreateListGroups(model.StaticFields);
            var staticFieldTypes = eSQueryTypesBuilderV2.CreateStaticFieldTypes();

            // andOr carries across groups because a field's AndOr tells how the next field or
            // group joins it. A lone field is forced to And so that it lands in must.
            var andOr = groupedFields[0].Fields[0].AndOr;
            if (groupedFields.Count == 1 && groupedFields[0].Fields.Count == 1)
            {
                groupedFields[0].Fields[0].AndOr = andOr = SearchV2AndOrEnum.And;
            }
            GroupedFields previousGroup = null;

            foreach (var group in groupedFields.ToList())
            {
                ElasticQueryContainer boolQuery = new ElasticQueryContainer();
                // A grouped first group is placed by its own last field. Any later group is placed
                // by the AndOr of the previous group's last field, and an ungrouped first group by
                // its first field.
                if (group.IsGrouped)
                {
                    if (group == groupedFields.First())
                    {
                        andOr = group.Fields.Last().AndOr;
                    }
                    else
                    {
                        andOr = previousGroup.Fields.Last().AndOr;
                    }
                }
                previousGroup = group;
                // The container is registered before it is filled; CreateQuery adds its clauses to
                // this same object.
                if (andOr == SearchV2AndOrEnum.And)
                    this.queryContainerHolder.AndQueries.Add(boolQuery);
                else
                    this.queryContainerHolder.OrQueries.Add(boolQuery);

                for (int i = 0; i < group.Fields.Count; i++)
                {
                    var currentElement = group.Fields[i];
                    var grouping = currentElement.AndOr;
                    // Every field after the first in a group is joined by the previous field's
                    // AndOr.
                    if (i != 0)
                    {
                        grouping = group.Fields[i - 1].AndOr;
                    }
                    var val = this.ConvertToStaticFieldType(currentElement);
                    // The handler is chosen by SearchCriteria cast to FormSearchTypes. The fifth
                    // argument tells it whether the field is one of StringPropertyNames.
                    staticFieldTypes[(FormSearchTypes)currentElement.SearchCriteria].CreateQuery(boolQuery, currentElement, model, val, StringPropertyNames.Contains(currentElement.FieldName), grouping);
                    andOr = currentElement.AndOr;
                }

            }
        }
        /// <summary>
        /// Runs a paged search and leaves hiddenFields out of the returned sources. TrackTotalHits
        /// asks the server for an exact total instead of a capped one. Only the search call itself
        /// is timed and logged.
        /// </summary>
        protected async Task<ISearchResponse<TViewModel>> PerformSearchAsync(SearchViewModelV2 model, IEnumerable<string> hiddenFields)
        {
            this.model = model;
            this.hiddenFields = hiddenFields;
            CreateSearchTree();
            var searchRequest = CreateSearchRequest();

            var sw = new Stopwatch();
            sw.Start();

            searchRequest.TrackTotalHits = true;
            if (model.UseScroll)
            {
                if (string.IsNullOrEmpty(model.ScrollTimeOut))
                {
                    throw new ArgumentException("'ScrollTimeOut' parameter missing while 'UseScroll' mode 'Enabled'");
                }
                searchRequest.Scroll = new Time(model.ScrollTimeOut);
            }
            var res = await client.SearchAsync<TViewModel>(searchRequest);
            sw.Stop();
            logger.LogInformation($"-search: {sw.ElapsedMilliseconds} ms");
            return res;
        }
        /// <summary>
        /// Builds the same query as a search but sends it as a count, with no source filter, sort
        /// or paging, and returns the number of matches.
        /// </summary>
        protected async Task<long> PerformESCalculation(SearchViewModelV2 model)
        {
            this.model = model;
            this.hiddenFields = null;
            CreateSearchTree();
            var orQueries = this.queryContainerHolder.OrQueries.Select(x => GetQueries(x)).ToList();
            var andQueries = this.queryContainerHolder.AndQueries.Select(x => GetQueries(x)).ToList();
            this.queryContainerHolder.OrQueries.Clear();
            this.queryContainerHolder.AndQueries.Clear();
            var minShouldMatchCount = orQueries.Any() ? 1 : 0;

            var request = new CountRequest(NestIndices.Index<TViewModel>())
            {
                Query = new QueryContainer(
                    new BoolQuery
                    {
                        MinimumShouldMatch = minShouldMatchCount,
                        Should = orQueries.Select(x => new QueryContainer(x)),
                        Must = andQueries.Select(x => new QueryContainer(x)),

                    })

            };

            var countResponse = await client.CountAsync(request);
            return countResponse.Count;
        }
        /// <summary>
        /// An empty ScrollId starts a fresh search, which opens a scroll when UseScroll is set; any
        /// other id continues that scroll with the given timeout.
        /// </summary>
        protected async Task<ISearchResponse<TViewModel>> PerformSearchScroll(SearchViewModelV2 model)
        {
            if (model.UseScroll && string.IsNullOrEmpty(model.ScrollTimeOut)) new ArgumentException("ScrollTimeOut parameter missing!");
            if (model.ScrollId == string.Empty)
            {
                return await PerformSearchAsync(model, null);
            }
            var request = new Nest.ScrollRequest(model.ScrollId, scroll: new Time(model.ScrollTimeOut));
            return await client.ScrollAsync<TViewModel>(request);
        }
        /// <summary>
        /// Overrides add their organisation filter, call the matching protected method and map
        /// documents to TViewModelList.
        /// </summary>
        public abstract Task<double> PerformESCalculation(SearchViewModelV2 model, long orgId);
        public abstract Task<Tuple<List<TViewModelList>, long>> PerformSearchAsync(SearchViewModelV2 model, long orgId);
        public abstract Task<Tuple<List<TViewModelList>, long, string>> PerformSearchScroll(SearchViewModelV2 model, long orgId);
    }
}
