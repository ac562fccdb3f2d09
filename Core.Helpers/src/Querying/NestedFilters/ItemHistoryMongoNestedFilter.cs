/*
 * Collects case ids from Mongo item-history documents that match a saved search, then merges in
 * the ids from any child nested filters. Configure stores the saved search and client time context
 * and builds the children from the same inputs, so it must run before GetNestedSearchIds.
 * PerformQuery has the Mongo query builder turn the parsed parameters into a filter and an
 * optional index hint. It runs a blocking Find and flattens the projected case arrays into
 * distinct longs. GetNestedSearchIds then unions those ids with each child's.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Db.Models;
using MongoDB.Bson;
using MongoDB.Driver;
using Core.Helpers.Querying.Mongo;
using Core.Db.Mongo;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.General;

namespace Core.Helpers.Querying.NestedFilters
{
    public class ItemHistoryMongoNestedFilter : INestedFilter
    {
        private readonly ItemHistoryMongoQueryBuilder _itemHistoryMongoQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IMongoFactory _mongoFactory;

        /// <summary>
        /// Filled by Configure through the nested filter builder; each child is queried in
        /// GetNestedSearchIds and merged into the result.
        /// </summary>
        private List<INestedFilter> _nestedFilters;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public ItemHistoryMongoNestedFilter(ItemHistoryMongoQueryBuilder itemHistoryMongoQueryBuilder, IJsonConverter jsonConverter, INestedFilterBuilder nestedFilterBuilder, IMongoFactory mongoFactory)
        {
            _itemHistoryMongoQueryBuilder = itemHistoryMongoQueryBuilder;
            _jsonConverter = jsonConverter;
            _nestedFilterBuilder = nestedFilterBuilder;
            _mongoFactory = mongoFactory;
        }

        /// <summary>
        /// These are protected virtual, so a derived filter can aim the same query at another
        /// collection or at other field names; PerformQuery reads all three.
        /// </summary>
        protected virtual string DbCollection => "itemHistory";
        protected virtual string DbOneProperty => "Item";
        protected virtual string DbManyProperty => "Cases";

        public void Configure(SavedSearch savedSearch, string clientDate, string clientTz, long timeZoneOffset)
        {
            _savedSearch = savedSearch;
            _clientDate = clientDate;
            _clientTz = clientTz;
            _timeZoneOffset = timeZoneOffset;
            _nestedFilters = _nestedFilterBuilder.CreateChildren(savedSearch, clientDate, clientTz, timeZoneOffset);
        }

        public IEnumerable<long> GetNestedSearchIds()
        {
            var caseIds = PerformQuery();

            // Each child is queried in turn and unioned in, so every id found by this search or by
            // any child appears once; own [1, 2] and a child's [2, 3] give [1, 2, 3].
            foreach (var c in _nestedFilters)
            {
                var results = c.GetNestedSearchIds();
                caseIds = caseIds.Union(results).ToList();
            }

            return caseIds;
        }

        public List<long> PerformQuery()
        {
            // The HashSet drops case ids that repeat across documents before the list is returned.
            var caseIds = new HashSet<long>();

            var searchModel = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            var offices = _jsonConverter.GetIdsFromStaticFieldList(searchModel.Fields, StringConstants.OfficeSelectionName);
            var searchViewModel = searchModel.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, offices);
            // The org id lists go onto the view model after ToSearchViewModel has built it, so
            // they are set directly rather than through that call.
            searchViewModel.FromOrgIds = _jsonConverter.GetIdsFromStaticFieldList(searchModel.Fields, StringConstants.FromOrgSelectionName, true);
            searchViewModel.CustodyOrgIds = _jsonConverter.GetIdsFromStaticFieldList(searchModel.Fields, StringConstants.CustodyOrgSelectionName, true);
            // The user is stored on the builder before CreateQuery, which builds the filter from
            // it.
            _itemHistoryMongoQueryBuilder.SetUserId(_savedSearch.UserId);
            var query = _itemHistoryMongoQueryBuilder.CreateQuery(searchViewModel, _savedSearch.OrganizationId, null);
            string hint = _itemHistoryMongoQueryBuilder.GetHint();
            // A null or blank hint gives an empty modifiers document; otherwise the hint is sent
            // as the $hint modifier to steer which index Mongo uses.
            BsonDocument options = string.IsNullOrWhiteSpace(hint)
                ? new BsonDocument()
                : new BsonDocument("$hint", hint);
            var collection = _mongoFactory.GetCollection<BsonDocument>(DbCollection);
            List<BsonValue> ids;
            
            // History searches read the case array nested under the Item sub-document, and other
            // searches read it from the document's top level.
            if (_savedSearch.IsHistorySearch)
            {
                // Calling .Result blocks the calling thread until the whole projected result set
                // has been loaded.
                ids = collection.Find(query, new FindOptions { Modifiers = options }).Project(doc => doc[DbOneProperty][DbManyProperty]).ToListAsync().Result;
            }
            else
            {
                ids = collection.Find(query, new FindOptions { Modifiers = options }).Project(doc => doc[DbManyProperty]).ToListAsync().Result;
            }

            if (ids.Any())
            {
                // Each projected value is read as a BSON array and each element as a 64-bit
                // integer; the Bson library throws InvalidCastException for any other type.
                foreach (var id in ids.SelectMany(entity => entity.AsBsonArray))
                {
                    caseIds.Add(id.AsInt64);
                }
            }

            return caseIds.ToList();
        }
    }
}
