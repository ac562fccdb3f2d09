/*
 * Runs item searches against the items index. Each entry point first limits results to the
 * organisation through CreatingOrgId and to the requested offices through CurrentOfficeId, then
 * has the base class run the query. The paged search drops the organisation's hidden item fields
 * from the returned documents, maps them with AutoMapper into list view models and returns them
 * with the total. The count and scroll variants add the same filter.
 */
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.Extensions;
using Core.Helpers.FieldsSettings;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.V2.ESQueryTypes;
using Nest;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using AutoMapper;

namespace Core.Helpers.Querying.ES.V2
{
    public class ItemEsQueryBuilderV2 : EsQueryBuilderBaseV2<ItemViewModelES, ItemViewModelList>
    {
        private readonly IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper;
        private readonly IMapper mapper;

        public ItemEsQueryBuilderV2(IElasticSearchConfig esConfig,
            IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper,
            IDataCache dataCache,
            ILogger<IEsQueryBuilderV2<ItemViewModelList>> logger,
            IESQueryTypesBuilderV2 queryTypesBuilderV2,
            IMapper mapper,
            IGetSortFieldHandler<ItemViewModelES> sortHandler)
            : base(esConfig, dataCache, logger, queryTypesBuilderV2, sortHandler, esConfig.ItemsIndex)
        {
            this.organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
            this.mapper = mapper;
        }

        /// <summary>
        /// Times each stage (hidden-field lookup, search and mapping), restarting the stopwatch
        /// between stages and reporting each one to both DefaultItemLogger and the logger.
        /// </summary>
        public async override Task<Tuple<List<ItemViewModelList>, long>> PerformSearchAsync(SearchViewModelV2 model, long orgId)
        {
            // The filter must be added before the base search runs, because building the request
            // clears the holder.
            SetOfficesAndOrg(orgId, "CreatingOrgId", model.OfficeIds, "CurrentOfficeId");
            var sw = new Stopwatch();
            sw.Start();
            var hiddenFields = organizationFieldsSettingsHelper.GetHiddenFields(Db.Models.FieldEntityType.Item, orgId);

            DefaultItemLogger.Logger.InitialFilter(sw);
            logger.LogInformation($"_____ Items Initial Filter {sw.ElapsedMilliseconds} ms");

            sw.Restart();
            var response = await PerformSearchAsync(model, hiddenFields);
            DefaultItemLogger.Logger.PerformSearch(sw);

            // A null response gives an empty list with total 0 instead of being mapped.
            if (response == null)
            {
                return Tuple.Create(new List<ItemViewModelList>(), 0l);
            }
            logger.LogInformation($"_____ Perform Item Search : {sw.ElapsedMilliseconds} ms");
            sw.Restart();

            var docs = await mapper.AutoMapItems<ItemViewModelES, ItemViewModelList>(response.Documents.ToList());

            DefaultItemLogger.Logger.Automapper(sw);
            logger.LogInformation($"_____ Items Automapper : {sw.ElapsedMilliseconds} ms");

            sw.Stop();

            return Tuple.Create(docs, response.Total);
        }

        /// <summary>
        /// Returns the base count as a double, so a count of 42 becomes 42.0.
        /// </summary>
        public override async Task<double> PerformESCalculation(SearchViewModelV2 model, long orgId)
        {
            SetOfficesAndOrg(orgId, "CreatingOrgId", model.OfficeIds, "CurrentOfficeId");
            return System.Convert.ToDouble(await PerformESCalculation(model));
        }

        /// <summary>
        /// Returns the mapped page, the total and the scroll id that the caller passes back to
        /// fetch the next page.
        /// </summary>
        public async override Task<Tuple<List<ItemViewModelList>, long, string>> PerformSearchScroll(SearchViewModelV2 model, long orgId)
        {
            SetOfficesAndOrg(orgId, "CreatingOrgId", model.OfficeIds, "CurrentOfficeId");
            var response = await PerformSearchScroll(model);
            var docs = await mapper.AutoMapDoNotCondense<ItemViewModelES, ItemViewModelList>(response.Documents.ToList());
            return Tuple.Create(docs, response.Total, response.ScrollId);
        }
    }
}
