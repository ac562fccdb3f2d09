/*
 * Runs a paged search over a Mongo collection and maps the matching documents to T with
 * AutoMapper. It can sort by a plain document field or by a value inside a FormData entry, both
 * for the first and the second sort key. SearchOrderByCustomField counts the matches first and
 * returns only the count when the cap is reached. Otherwise it builds an aggregation with "en"
 * collation and passes it to SearchOrderByCustomFieldAggregate. That method removes hidden fields,
 * wraps each document, unwinds FormData, adds sort keys, sorts, groups back to one row per _id,
 * sorts again and takes one page. The stages are written as JSON text, so names placed inside
 * quotes pass through EscapeQuoted.
 */
using System.Threading.Tasks;
using AutoMapper;
using Core.Db.Models;
using Core.Helpers.Extensions;
using Core.Helpers.FieldsSettings;
using Core.Helpers.GeneralViewModels;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace Core.Helpers.Querying.Mongo
{
    public class MongoSearchOrderByCustomField : IMongoSearchOrderByCustomField
    {
        private readonly IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper;
        private readonly IMapper mapper;
        public MongoSearchOrderByCustomField(IOrganizationFieldsSettingsHelper organizationFieldsSettingsHelper, IMapper mapper)
        {
            this.organizationFieldsSettingsHelper = organizationFieldsSettingsHelper;
            this.mapper = mapper;
        }

        public async Task<(List<T>, long)> SearchOrderByCustomField<T>(SearchViewModelBase model, IMongoCollection<BsonDocument> mongoCollection,
                                                                        FilterDefinition<BsonDocument> queryFilter, long orgId, int maxSearchResults, BsonDocument mods = null, bool isOrderByCustomField = true, bool isThenOrderByCustomField = false)
        {
            // mods only reach this Find, which is used for the count; the aggregation below
            // matches queryFilter without them.
            var query = mods is null ? mongoCollection.Find(queryFilter) :
                                       mongoCollection.Find(queryFilter, new FindOptions { Modifiers = mods });
            var totalCount = await query.CountDocumentsAsync();
            // For example, with maxSearchResults 500 and 500 matches, the result is an empty list
            // and 500, so the caller still gets the count.
            if (totalCount >= maxSearchResults)
            {
                return (new List<T>(), totalCount);
            }
            var itemsAggregation = mongoCollection.Aggregate(new AggregateOptions
            {
                Collation = new Collation("en"),
            }).Match(queryFilter);

            var docs = await SearchOrderByCustomFieldAggregate<T>(model, orgId, isOrderByCustomField, isThenOrderByCustomField, itemsAggregation);
            return (docs, totalCount);
        }

        public async Task<List<T>> SearchOrderByCustomFieldAggregate<T>(SearchViewModelBase model, long orgId, bool isOrderByCustomField, 
            bool isThenOrderByCustomField, IAggregateFluent<BsonDocument> itemsAggregation)
        {
            // A plain secondary sort needs a ThenOrderBy name and a non-null direction; a custom
            // secondary sort takes precedence over it.
            var isThenOrderByStandardField = !isThenOrderByCustomField && !string.IsNullOrWhiteSpace(model.ThenOrderBy) && model.ThenOrderByAsc is not null;

            var fieldEntityType = FieldsSettings.FieldSettingsEntityTypeHelper.TryToGetFieldEntityType<T>();
            var hiddenFields = await organizationFieldsSettingsHelper.GetHiddenFieldsAsync(fieldEntityType, orgId);
            // Each hidden field gets a false entry in one $project. The dummy last entry lets
            // every real entry end with a comma.
            if (hiddenFields?.Count() > 0)
            {
                string excludeHiddenFieldsProjectBson = "{'$project' : {";
                foreach (var hiddenField in hiddenFields)
                {
                    excludeHiddenFieldsProjectBson += "'" + EscapeQuoted(hiddenField) + "': false, ";
                }
                excludeHiddenFieldsProjectBson += "'fakeFieldToJustifyLastComma': false}} ";


                var excludeHiddenFieldsProject = BsonSerializer.Deserialize<BsonDocument>(excludeHiddenFieldsProjectBson);

                itemsAggregation = itemsAggregation.AppendStage<BsonDocument>(excludeHiddenFieldsProject);
            }


            var sortItem1 = model.OrderByAsc ? 1 : -1;
            // A null ThenOrderByAsc counts as ascending.
            var sortItem2 = model.ThenOrderByAsc == false ? -1 : 1;

            // Keeps the original under document and replaces an empty FormData with one
            // placeholder element, so $unwind below still emits a row for documents without forms.
            const string project = "{ '$project' : { '_id:' : 1, 'document' : '$$ROOT', 'FormData' : { '$cond' : [{ '$eq' : ['$FormData', []] }, [{ 'value' : 0 }], '$FormData'] } } }";
            var projectBson = BsonSerializer.Deserialize<BsonDocument>(project);

            var addCustomField1Bson = new BsonDocument();
            var addCustomField2Bson = new BsonDocument();
            var hasForm1Bson = new BsonDocument();
            var hasForm2Bson = new BsonDocument();
            string groupFields1Str = string.Empty;
            string groupFields2Str = string.Empty;
            string sort1Str = string.Empty;
            string sort2Str = string.Empty;

            if (isOrderByCustomField)
            {
                // Item1 is compared with FormData.FormId and Item2 names the key read under
                // FormData.Data.
                var formParams1 = model.OrderBy.GetCustomFieldParams();
                var fieldKey1 = EscapeQuoted(formParams1.Item2);
                // A missing value is replaced by '----------' when ascending and by null when
                // descending, so rows without the value get a fixed sort key.
                var lastItem = (model.OrderByAsc == true) ? "'----------'" : "null";
                string addCustomField1 =
                    $"{{ '$addFields': {{ 'customField1': {{$cond: [{{$ifNull: ['$FormData.Data.{fieldKey1}', false]}}, '$FormData.Data.{fieldKey1}', {lastItem}]}}}}}}";
                addCustomField1Bson = BsonSerializer.Deserialize<BsonDocument>(addCustomField1);

                // Rows unwound from the ordering form get 1 and the rest get 2. Sorting hasForm1
                // ascending first puts that form's rows first in either direction.
                string hasForm1 =
                    $"{{ '$addFields': {{ 'hasForm1': {{ $cond: {{ if: {{ $eq: ['$FormData.FormId', {formParams1.Item1}] }}, then: 1, else: 2 }}}}}}}}";
                hasForm1Bson = BsonSerializer.Deserialize<BsonDocument>(hasForm1);

                // The group and sort strings are left open on purpose; the second-key branch below
                // appends its fields and the closing braces, for example "}}" when there is no
                // second key.
                groupFields1Str = "{ $group: { _id: '$_id', document: { $first: '$document'}, customField1: {$first: '$customField1'}, hasForm1: {$first: '$hasForm1'}";
                sort1Str = $"{{$sort:{{ 'hasForm1': 1, 'customField1': {sortItem1}";
            }
            else
            {
                groupFields1Str = "{ $group: { _id: '$_id', document: { $first: '$document'}";
                sort1Str = $"{{$sort:{{ 'document.{EscapeQuoted(model.OrderBy)}': {sortItem1}";
            }
            if (isThenOrderByCustomField)
            {
                var formParams2 = model.ThenOrderBy.GetCustomFieldParams();
                var fieldKey2 = EscapeQuoted(formParams2.Item2);
                // A null direction counts as ascending, as it does for sortItem2.
                var lastItem = model.ThenOrderByAsc != false ? "'----------'" : "null";
                string addCustomField2 =
                    $"{{ '$addFields': {{ 'customField2': {{$cond: [{{$ifNull: ['$FormData.Data.{fieldKey2}', false]}}, '$FormData.Data.{fieldKey2}', {lastItem}]}}}}}}";
                addCustomField2Bson = BsonSerializer.Deserialize<BsonDocument>(addCustomField2);

                string hasForm2 =
                    $"{{ '$addFields': {{ 'hasForm2': {{ $cond: {{ if: {{ $eq: ['$FormData.FormId', {formParams2.Item1}] }}, then: 1, else: 2 }}}}}}}}";
                hasForm2Bson = BsonSerializer.Deserialize<BsonDocument>(hasForm2);

                groupFields2Str = ", customField2: { $first: '$customField2'}, hasForm2: { $first: '$hasForm2'}}}";
                sort2Str = $", 'hasForm2': 1, 'customField2': {sortItem2}}}}}";
            }
            else if (isThenOrderByStandardField)
            {
                groupFields2Str = "}}";
                sort2Str = $", 'document.{EscapeQuoted(model.ThenOrderBy)}': {sortItem2}}}}}";
            }
            else
            {
                groupFields2Str = "}}";
                sort2Str = "}}";
            }
            var groupFieldsStr = groupFields1Str + groupFields2Str;
            var groupFieldsBson = BsonSerializer.Deserialize<BsonDocument>(groupFieldsStr);
            var sortStr = sort1Str + sort2Str;
            var sortBson = BsonSerializer.Deserialize<BsonDocument>(sortStr);

            // The first sort orders the unwound rows, so $first in the group keeps each document's
            // row from the ordering form. Grouping does not keep that order, so the same sort runs
            // again after it.
            var queriedItems = itemsAggregation.AppendStage<BsonDocument>(projectBson).Unwind("FormData");
            if (isOrderByCustomField)
            {
                queriedItems = queriedItems.AppendStage<BsonDocument>(hasForm1Bson).AppendStage<BsonDocument>(addCustomField1Bson);
            }
            if (isThenOrderByCustomField)
            {
                queriedItems = queriedItems.AppendStage<BsonDocument>(hasForm2Bson).AppendStage<BsonDocument>(addCustomField2Bson);
            }
            // PageNumber is 1-based: page 3 with PageSize 20 skips 40 and takes 20.
            queriedItems = queriedItems.AppendStage<BsonDocument>(sortBson).AppendStage<BsonDocument>(groupFieldsBson).AppendStage<BsonDocument>(sortBson).Skip((model.PageNumber - 1) * model.PageSize).Limit(model.PageSize);
            // Only the wrapped original document is returned; the helper fields customField1,
            // hasForm1 and the rest are dropped.
            var docs = (await queriedItems.ToListAsync()).Select(x => x["document"].AsBsonDocument).ToList();
            return await mapper.AutoMap<BsonDocument, T>(docs);
        }

        /// <summary>
        /// Backslashes are doubled before single quotes are escaped, so the inserted backslashes
        /// are not doubled again; a null value returns null.
        /// </summary>
        private static string EscapeQuoted(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
