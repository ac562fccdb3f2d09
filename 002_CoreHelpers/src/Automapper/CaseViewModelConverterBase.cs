using AutoMapper;
using Core.Db;
using Core.Db.Mongo;
using Core.Helpers.General;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;

namespace Core.Helpers.Automapper
{
    /// <summary>
    /// Builds case list view models from case documents. Each top-level field whose name matches a
    /// CaseViewModel property (the _id as Id) is read as that property's type; tags go through the
    /// tag map, and the custom form data is left to the form list converter.
    /// </summary>
    public abstract class CaseViewModelConverterBase
    {
        protected readonly Func<TrackerContext> _dbFactory;
        protected readonly IMapper _mapper;
        protected readonly IPropUtils _propUtils;

        protected CaseViewModelConverterBase(Func<TrackerContext> dbFactory, IMapper mapper, IPropUtils propUtils)
        {
            _dbFactory = dbFactory;
            _mapper = mapper;
            _propUtils = propUtils;
        }

        public void Convert(BsonDocument source, CaseViewModelList destination)
        {
            foreach (var property in typeof(CaseViewModel).GetProperties().Where(p => p.CanWrite && p.Name != nameof(CaseViewModel.Tags) && p.Name != nameof(CaseViewModel.FormData)))
            {
                var name = property.Name == nameof(CaseViewModel.Id) ? "_id" : property.Name;
                // A missing field and a stored null both leave the property as it is.
                if (!source.TryGetValue(name, out var value) || value.IsBsonNull)
                    continue;
                using var reader = new BsonDocumentReader(new BsonDocument("v", value));
                reader.ReadStartDocument();
                reader.ReadName();
                property.SetValue(destination, BsonSerializer.Deserialize(reader, property.PropertyType));
            }
            destination.Tags = source.GetTagViewModels(_mapper);
        }
    }
}
