/*
 * Declares a factory that returns two lookup tables keyed by FormSearchTypes: one maps to
 * static-field query builders, the other to custom-field query builders.
 */
using System.Collections.Generic;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes;
using Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes
{
    public interface IMongoQueryTypesBuilder
    {
        Dictionary<FormSearchTypes, IStaticMongoQueryType> CreateStaticFieldTypes();
        Dictionary<FormSearchTypes, ICustomMongoQueryType> CreateCustomFieldTypes();
    }
}
