/*
 * Runs person searches against the people index and scopes each request to the organization and
 * the model's offices before delegating to the base search. The paged search also fetches the
 * organization's hidden Person fields, passes them to the base search and logs how long each phase
 * takes. Calculations return the base result as a double. Scroll searches return the scroll id
 * next to the mapped batch so the next batch can be requested.
 */
using System.Threading.Tasks;
using AutoMapper;
using Core.Db.ElasticSearch;
using Core.Db.Mongo;
using Core.Helpers.Automapper;
using Core.Helpers.FieldsSettings;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.ES.V2.ESQueryTypes;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Core.Helpers.Querying.ES.V2
{
    public class PersonEsQueryBuilderV2 : EsQueryBuilderBaseV2<PersonViewModelES, PersonViewModelList>
    {
        private readonly IMapper mapper;
        private readonly IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper;

        public PersonEsQueryBuilderV2(IElasticSearchConfig esConfig, 
            IDataCache dataCache, 
            ILogger<IEsQueryBuilderV2<PersonViewModelList>> logger, 
            IESQueryTypesBuilderV2 eSQueryTypesBuilderV2, 
            IGetSortFieldHandler<PersonViewModelES> sortFieldHandler, 
            IMapper mapper, 
            IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper) 
            : base(esConfig, dataCache, logger, eSQueryTypesBuilderV2, sortFieldHandler, esConfig.PeopleIndex)
        {
            this.mapper = mapper;
            this.organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
        }

        public override async Task<Tuple<List<PersonViewModelList>, long>> PerformSearchAsync(SearchViewModelV2 model, long orgId)
        {
            // The stopwatch is restarted after each log, so every message reports only the
            // milliseconds of its own phase.
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // Unlike the note builder, this call passes no office field name.
            SetOfficesAndOrg(orgId, "OrganizationId", model.OfficeIds);

            // Hidden fields are looked up for the Person entity type in this organization and
            // handed to the search below.
            var hiddenFields = organizationFieldsSettingsHelper
                .GetHiddenFields(Db.Models.FieldEntityType.Person, orgId);

            logger.LogInformation($"_____ Person Initial: {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();

            var response = await PerformSearchAsync(model, hiddenFields);

            logger.LogInformation($"_____ Perform Person Search : {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();

            var docs = await mapper.AutoMap<PersonViewModelES, PersonViewModelList>(response.Documents.ToList());

            logger.LogInformation($"_____ Automapper - people : {stopWatch.ElapsedMilliseconds} ms");
            stopWatch.Restart();

            // response.Total counts every hit, not just the documents mapped for this page.
            return Tuple.Create(docs, response.Total);
        }

        public override async Task<double> PerformESCalculation(SearchViewModelV2 model, long orgId)
        {
            SetOfficesAndOrg(orgId, "OrganizationId", model.OfficeIds);

            return Convert.ToDouble(await PerformESCalculation(model));
        }

        public override async Task<Tuple<List<PersonViewModelList>, long, string>> PerformSearchScroll(SearchViewModelV2 model, long orgId)
        {
            // The scroll and calculation paths pass no hidden fields here, unlike the paged
            // search.
            SetOfficesAndOrg(orgId, "OrganizationId", model.OfficeIds);

            var response = await PerformSearchScroll(model);
            var docs = await mapper.AutoMapDoNotCondense<PersonViewModelES, PersonViewModelList>(response.Documents.ToList());
            return Tuple.Create(docs, response.Total, response.ScrollId);
        }
    }
}
