/*
 * Runs case searches against the cases index and maps each returned CaseViewModelES document to a
 * CaseViewModelList row. The model-based entry points first store the model in the shared _model
 * field, then add the organization and office filters through InitialFilterDefinition. They then
 * call the base-class search of the same kind. _model must be set before the filters are built,
 * because OfficeFilterField reads it. The standard and global searches pass the organization's
 * hidden case fields to the base; the scroll search passes none. Global search builds one group of
 * field queries per search string and pins the organization and offices directly, without a model.
 */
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
using Core.Helpers.Querying.ES.ESQueryTypes;
using Core.Helpers.Querying.NestedFilters;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static Core.Helpers.Querying.StringConstants;

namespace Core.Helpers.Querying.ES
{
    /// <summary>
    /// The first type argument is the document stored in the index; the second is the row type
    /// returned to callers.
    /// </summary>
    public class CaseEsQueryBuilder : EsQueryBuilderBase<CaseViewModelES, CaseViewModelList>
    {
        /// <summary>
        /// Supplies the organization's hidden case fields, which are handed to the base search.
        /// </summary>
        private readonly IOrganizationFieldsSettingsHelper _organizationFieldsSettingsHelper;
        /// <summary>
        /// Resolves view model property names from lambdas, so renaming a property also renames the
        /// queried field.
        /// </summary>
        private readonly IPropUtils _propUtils;
        private readonly IMapper _mapper;

        /// <summary>
        /// The base is bound to esConfig.CasesIndex, so every query built here runs against the
        /// cases index.
        /// </summary>
        public CaseEsQueryBuilder(IElasticSearchConfig esConfig, IDataCache dataCache, IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper,
            IPropUtils propUtils, IJsonConverter jsonConverter, IMapper mapper, INestedFilterBuilder nestedFilterBuilder, IESQueryTypesBuilder eSQueryTypesBuilder, IGetSortFieldHandler<CaseViewModelES> sortHandler) :
            base(esConfig, dataCache, jsonConverter, nestedFilterBuilder, eSQueryTypesBuilder, sortHandler, esConfig.CasesIndex)
        {
            _organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
            _propUtils = propUtils;
            _mapper = mapper;
        }

        /// <summary>
        /// The organization's cases, in the selected offices when the model selects any. An
        /// organization id of 0 or below adds no organization filter.
        /// </summary>
        protected override void InitialFilterDefinition(long selectedOrgId)
        {
            // OfficeFilterField reads _model, so this line depends on the caller having assigned
            // _model first; every caller in this class does.
            OfficesFilterDefinition(_model.OfficeIds, OfficeFilterField, _propUtils.GetPropertyName<CaseViewModelES>(x => x.OfficeId));
            if (selectedOrgId > 0)
                AddTermQuery(_propUtils.GetPropertyName<CaseViewModelES>(x => x.OrganizationId), selectedOrgId);
        }

        public override Tuple<List<CaseViewModelList>, long> PerformSearch(SearchViewModel model, long orgId)
        {
            // The hidden fields are looked up for the org id passed in, which is also the org
            // pinned by the filter below.
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Case, orgId);

            // This assignment must stay before InitialFilterDefinition; otherwise the office
            // filter reads the previous model or null.
            _model = model;
            InitialFilterDefinition(orgId);
            // Calls the two-argument overload, which takes the hidden fields, not this public
            // method.
            var response = PerformSearch(model, hiddenFields);

            List<CaseViewModelList> docs = response.Documents.Select(i => _mapper.Map<CaseViewModelList>(i)).ToList();
            // response.Total is the total hit count reported by Elasticsearch, so it can be larger
            // than docs.Count when the results are paged.
            return Tuple.Create(docs, response.Total);
        }

        public override async Task<Tuple<List<CaseViewModelList>, long>> PerformSearchAsync(SearchViewModel model, long orgId)
        {
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Case, orgId);

            _model = model;
            InitialFilterDefinition(orgId);
            var response = await PerformSearchAsync(model, hiddenFields);

            // Unlike the synchronous path, the whole list is mapped in one call through the
            // AutoMap extension.
            var docs = await _mapper.AutoMap<CaseViewModelES, CaseViewModelList>(response.Documents.ToList(), 4);
            return Tuple.Create(docs, response.Total);
        }

        /// <summary>
        /// Global search in the given offices: each search string becomes its own group of field
        /// queries, matched against the lower-case text fields and custom form fields.
        /// </summary>
        public override async Task<Tuple<List<CaseViewModelList>, long>> PerformSearchGlobal(string[] searchStrings, long orgId, List<long> officeIds, TrackerContext db,
            int pageNumber, int pageSize, string orderBy, bool orderByAsc)
        {
            // Holds one inner list per search string, so each string keeps its own group of field
            // queries.
            List<List<QueryContainer>> paramList = new List<List<QueryContainer>>();
            // The checkbox form ids are looked up once, before the loop, and reused for every
            // search string.
            var checkBoxFormIds = await GetSearchCheckBoxFormIds(searchStrings, orgId, ModelType.Cases, db);

            // The strings are lower-cased because they are matched against the lower-case copies
            // of the fields; for example, "ABC-12" is searched as "abc-12".
            foreach (var searchString in searchStrings.Select(x => x.ToLower()))
            {
                // Each group holds nine queries: eight on text fields plus one built from the
                // custom form fields.
                List<QueryContainer> searchStringQueries = new List<QueryContainer>
                {
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.CaseNumberLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.CaseOfficerLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.CaseOfficersLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.CaseOfficerGroupsLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.OffenseTypeLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.OffenseLocationLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.OfficeNameLC), searchString),
                    SetQueryForGlobalSearch(_propUtils.GetPropertyName<CaseViewModelES>(x => x.CreatorLC), searchString),

                    await GetFormFieldsForGlobalSearch(db, orgId, searchString, ModelType.Cases, checkBoxFormIds)
                };

                paramList.Add(searchStringQueries);
            }
            // The organization term is added here even when orgId is 0 or below, unlike
            // InitialFilterDefinition, which skips it in that case.
            AddTermQuery(_propUtils.GetPropertyName<CaseViewModelES>(x => x.OrganizationId), orgId);
            // Global search has no model, so the office filter is built from a new Equal criterion
            // rather than from OfficeFilterField.
            OfficesFilterDefinition(officeIds, new StaticField { SearchCriteria = (int)FormSearchTypes.Equal }, _propUtils.GetPropertyName<CaseViewModelES>(x => x.OfficeId));
            var hiddenFields = _organizationFieldsSettingsHelper.GetHiddenFields(FieldEntityType.Case, orgId);
            // Paging and sort order are handled by the base; orderBy is translated through the
            // sort handler there.
            var response = await PerformSearchGlobal(orderBy, orderByAsc, paramList, hiddenFields, pageNumber, pageSize);
            List<CaseViewModelList> docs = response.Documents.Select(i => _mapper.Map<CaseViewModelList>(i)).ToList();
            return new Tuple<List<CaseViewModelList>, long>(docs, response.Total);
        }

        public override async Task<Tuple<List<CaseViewModelList>, long, string>> PerformSearchScroll(SearchViewModel model, long orgId)
        {
            // As in the other entry points, _model is set before the filters are built.
            _model = model;
            InitialFilterDefinition(orgId);
            // No hidden fields are passed on this path.
            var response = await PerformSearchScroll(model);
            List<CaseViewModelList> docs = response.Documents.Select(i => _mapper.Map<CaseViewModelList>(i)).ToList();

            // The scroll id lets the caller request the next batch of the same scrolled result.
            return new Tuple<List<CaseViewModelList>, long, string>(docs, response.Total, response.ScrollId);
        }

        /// <summary>
        /// Cases carry no barcodes; barcode scans search items only.
        /// </summary>
        public override Task<ISearchResponse<ItemViewModelES>> PerformBarcodeGuidSearch<T>(long orgId, long officeId,
            List<Guid> barcodeGuids, int scanBatchSize) =>
            throw new NotSupportedException("Barcode search is not supported for cases.");

        public override Task<ISearchResponse<ItemViewModelES>> PerformBarcodesSearch<T>(long orgId, long officeId,
            IEnumerable<string> barcodeList, int scanBatchSize) =>
            throw new NotSupportedException("Barcode search is not supported for cases.");

        protected override string NestedProjectionProperty => "Items";
        /// <summary>
        /// Resolved against the current _model; null when the model has no office selection, so
        /// no office filter is added.
        /// </summary>
        protected override StaticField OfficeFilterField =>
            _model.StaticFields.FirstOrDefault(s => s.FieldName == OfficeSelectionName);
    }
}
