/*
 * Extension helpers for raw BsonDocuments: one maps a document's Tags array to TagViewModels
 * through AutoMapper, the other reads a field with a fallback.
 */
using AutoMapper;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Db.Mongo
{
    public static class ViewModelConverterHelpers
    {
        public static List<TagViewModel> GetTagViewModels(this BsonDocument source, IMapper mapper)
        {
            // tagsValue is null when Tags is absent or BSON null, and then the method returns an
            // empty list.
            var tagsValue = source.Contains("Tags") ? BsonTypeMapper.MapToDotNetValue(source.GetValue("Tags")) : null;
            // Distinct uses BsonValue equality, so identical tag subdocuments are mapped once, and
            // every element must be a document for the Cast to succeed.
            var bsonObjects = tagsValue != null ? source.GetValue("Tags").AsBsonArray.ToList().Distinct() : null;
            var models = new List<TagViewModel>();
            if (bsonObjects != null)
                models.AddRange(bsonObjects.Cast<BsonDocument>().Select(t => mapper.Map<BsonDocument, TagViewModel>(t)));
            return models;
        }

        public static BsonValue GetValueDefaultIfNull(this BsonDocument source, string name, BsonValue defaultValue)
        {
            BsonValue bsonValue = source.GetValue(name, defaultValue);
            // The default covers a missing field, and this check also covers a field stored as
            // BSON null.
            return bsonValue.IsBsonNull ? defaultValue : bsonValue;
        }
    }
}
