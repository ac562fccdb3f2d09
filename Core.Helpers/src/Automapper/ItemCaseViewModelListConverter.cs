/*
 * Builds an ItemCaseViewModelList from an item Bson document. The base class fills the case fields
 * first, then the form list converter adds the parsed form rows. FormDataAmount must be an Int32
 * field of the document.
 */
using AutoMapper;
using Core.Db;
using Core.Db.Mongo;
using Core.Helpers.General;
using MongoDB.Bson;
using System;

namespace Core.Helpers.Automapper
{
    public class ItemCaseViewModelListConverter : CaseViewModelConverterBase, ITypeConverter<BsonDocument, ItemCaseViewModelList>
    {
        private readonly IFormListConverter formListConverter;

        public ItemCaseViewModelListConverter(
            Func<TrackerContext> dbFactory,
            IMapper mapper,
            IPropUtils propUtils,
            IFormListConverter formListConverter
        ) : base(dbFactory, mapper, propUtils)
        {
            this.formListConverter = formListConverter;
        }

        public ItemCaseViewModelList Convert(BsonDocument source, ItemCaseViewModelList destination, ResolutionContext context)
        {
            var result = destination ?? new ItemCaseViewModelList();

            Convert(source, result);

            // When FormDataAmount is zero or less, FormDataParsed is set to an empty list.
            formListConverter.Convert(
                result,
                source,
                source["FormDataAmount"].AsInt32
            );

            return result;
        }
    }
}
