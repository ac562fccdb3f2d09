/*
 * Builds the two lookup tables the Mongo search uses to turn a search type into a filter: one for
 * static item fields and one for custom form fields, both keyed by FormSearchTypes. Each call
 * makes new dictionaries and new type objects. The custom types that need field definitions or
 * client-date math get the data cache or date helper given to the constructor. Both tables can
 * hold the same key, such as StartsWith, because static and custom fields are looked up in
 * separate tables.
 */
using System.Collections.Generic;
using Core.Helpers.Automapper;
using Core.Helpers.General;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes;
using Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes;
using Custom = Core.Helpers.Querying.Mongo.MongoQueryTypes.CustomFieldTypes;
using Static = Core.Helpers.Querying.Mongo.MongoQueryTypes.StaticFieldTypes;

namespace Core.Helpers.Querying.Mongo.MongoQueryTypes
{
    /// <summary>
    /// Builds the Mongo tables: the static set of the version 1 Elasticsearch table and one custom
    /// type per Elasticsearch custom type, so a saved search replays on either store.
    /// </summary>
    public class MongoQueryTypesBuilder : IMongoQueryTypesBuilder
    {
        private readonly IDataCache _dataCache;
        private readonly IDateTimeHelper _dateTimeHelper;

        public MongoQueryTypesBuilder(IDataCache dataCache, IDateTimeHelper dateTimeHelper)
        {
            _dataCache = dataCache;
            _dateTimeHelper = dateTimeHelper;
        }

        /// <summary>
        /// Static types get the field name and an already converted value; IsNot is listed twice,
        /// with hideFromList true keeping records without a value when the value is empty, and
        /// false asking for a present value.
        /// </summary>
        public Dictionary<FormSearchTypes, IStaticMongoQueryType> CreateStaticFieldTypes()
        {
            return new Dictionary<FormSearchTypes, IStaticMongoQueryType>
            {
                { FormSearchTypes.Is, new Is() },
                { FormSearchTypes.IsNot, new IsNot(false) },
                { FormSearchTypes.IsNotAndDoesNotShowInList, new IsNot(true) },
                { FormSearchTypes.StartsWith, new Static.StartsWith() },
                { FormSearchTypes.Regex, new Static.Regex() }
            };
        }

        /// <summary>
        /// Each custom type builds its condition inside the field's form entry; Equals, NotEquals,
        /// Contains and Exactly read the field type from the data cache, and the five relative-date
        /// types use the date helper with the client's date and zone.
        /// </summary>
        public Dictionary<FormSearchTypes, ICustomMongoQueryType> CreateCustomFieldTypes()
        {
            return new Dictionary<FormSearchTypes, ICustomMongoQueryType>
            {
                { FormSearchTypes.Equal, new Custom.Equals(_dataCache) },
                { FormSearchTypes.NotEqual, new NotEquals(_dataCache) },
                { FormSearchTypes.Contains, new Contains(_dataCache) },
                { FormSearchTypes.DoesNotContain, new DoesNotContain() },
                { FormSearchTypes.StartsWith, new Custom.StartsWith() },
                { FormSearchTypes.GreaterThan, new GreaterThan() },
                { FormSearchTypes.GreaterThanOrEqualTo, new GreaterThanOrEqualTo() },
                { FormSearchTypes.LessThan, new LessThan() },
                { FormSearchTypes.LessThanOrEqualTo, new LessThanOrEqualTo() },
                { FormSearchTypes.Exactly, new Exactly(_dataCache) },
                { FormSearchTypes.BetweenXAndY, new BetweenXAndY() },
                { FormSearchTypes.NewerThanX, new NewerThanX() },
                { FormSearchTypes.OlderThanX, new OlderThanX() },
                { FormSearchTypes.CurrentWeek, new CurrentWeek(_dateTimeHelper) },
                { FormSearchTypes.LastWeek, new LastWeek(_dateTimeHelper) },
                { FormSearchTypes.LastMonth, new LastMonth(_dateTimeHelper) },
                { FormSearchTypes.LastYear, new LastYear(_dateTimeHelper) },
                { FormSearchTypes.MonthToDate, new MonthToDate(_dateTimeHelper) }
            };
        }
    }
}
