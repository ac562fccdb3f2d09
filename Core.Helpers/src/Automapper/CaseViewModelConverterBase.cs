using AutoMapper;
using Core.Db;
using Core.Db.Mongo;
using Core.Helpers.General;
using MongoDB.Bson;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// Builds case list view models from case documents. Each top-level field whose name matches a
    /// CaseViewModel property (the _id as Id) is read as that property's type; tags go through the
    /// tag map, and the custom form data is left to the form list converter.
    /// </summary>
    public abstract class CaseViewModelConverterBase
    {
        protected readonly IMapper _mapper;

        protected CaseViewModelConverterBase(Func<TrackerContext> dbFactory, IMapper mapper, IPropUtils propUtils)
        {
            _mapper = mapper;
        }

        public void Convert(BsonDocument source, CaseViewModelList destination)
        {
            AutomapperProfile.FromDocument<CaseViewModel>(source, destination, nameof(CaseViewModel.Tags), nameof(CaseViewModel.FormData));
            destination.Tags = source.GetTagViewModels(_mapper);
        }
    }
}
