/*
 * Runs note searches against the notes index handed to the base class. Each of the three entry
 * points first scopes the query to the organization and the model's offices through
 * SetOfficesAndOrg. Each then delegates to the matching base overload. For searches, the returned
 * NoteViewModelES documents are mapped to NoteViewModel before they are returned.
 */
using AutoMapper;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.V2.ESQueryTypes;
using Microsoft.Extensions.Logging;
using Core.Helpers.Extensions;

namespace Core.Helpers.Querying.ES.V2
{
    public class NoteEsQueryBuilderV2 : EsQueryBuilderBaseV2<NoteViewModelES, NoteViewModel>
    {
        private readonly IMapper mapper;
        private readonly IPropUtils propUtils;

        public NoteEsQueryBuilderV2(IElasticSearchConfig esConfig,
            IDataCache dataCache,
            ILogger<IEsQueryBuilderV2<NoteViewModel>> logger,
            IESQueryTypesBuilderV2 queryTypesBuilderV2,
            IMapper mapper,
            IGetSortFieldHandler<NoteViewModelES> sortHandler)
            : base(esConfig, dataCache, logger, queryTypesBuilderV2, sortHandler, esConfig.NotesIndex)
        {
            this.mapper = mapper;
        }

        /// <summary>
        /// Restricts results to the organization and offices before the user filters run; notes
        /// have no hidden fields.
        /// </summary>
        public override async Task<Tuple<List<NoteViewModel>, long>> PerformSearchAsync(SearchViewModelV2 model, long orgId)
        {
            SetOfficesAndOrg(orgId, "OrganizationId", model.OfficeIds, "OfficeId");
            // The null argument stands for the hidden-field set; the person builder passes a
            // looked-up set in this position.
            var response = await PerformSearchAsync(model, null);
            var docs = await mapper.AutoMap<NoteViewModelES, NoteViewModel>(response.Documents.ToList());
            // response.Total is the total hit count reported by Elasticsearch, not the count of
            // mapped documents in this page.
            return Tuple.Create(docs, response.Total);
        }

        public override async Task<double> PerformESCalculation(SearchViewModelV2 model, long orgId)
        {
            SetOfficesAndOrg(orgId, "OrganizationId", model.OfficeIds, "OfficeId");
            // The base calculation result is converted to double before it is returned.
            return Convert.ToDouble(await PerformESCalculation(model));
        }

        /// <summary>
        /// Returns the scroll id with the batch so the caller can fetch the next one.
        /// </summary>
        public override async Task<Tuple<List<NoteViewModel>, long, string>> PerformSearchScroll(SearchViewModelV2 model, long orgId)
        {
            SetOfficesAndOrg(orgId, "OrganizationId", model.OfficeIds, "OfficeId");
            var response = await PerformSearchScroll(model);
            // Scroll batches are mapped with AutoMapDoNotCondense, whereas the paged search uses
            // AutoMap.
            var docs = await mapper.AutoMapDoNotCondense<NoteViewModelES, NoteViewModel>(response.Documents.ToList());
            return Tuple.Create(docs, response.Total, response.ScrollId);
        }
    }
}
