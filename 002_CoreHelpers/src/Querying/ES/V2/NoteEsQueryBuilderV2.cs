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
    /// <summary>
    /// Search builder for the notes index; the index name comes from the config and is handed to
    /// the base, so every query built here targets that index.
    /// </summary>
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
    }
}
