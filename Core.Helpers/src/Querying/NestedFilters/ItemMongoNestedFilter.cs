/*
 * Gathers case ids from Mongo item documents that match a saved search and adds the ids returned
 * by any child nested filters. Configure keeps the saved search and the client date, zone and
 * offset, and it builds the children from them, so it has to be called before GetNestedSearchIds.
 * PerformQuery converts the saved JSON parameters into a search view model, gets a filter and an
 * optional index hint from the Mongo query builder, and runs a blocking Find. It then reduces the
 * projected case arrays to distinct longs, and GetNestedSearchIds unions these with the children's
 * ids.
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
    public class ItemMongoNestedFilter : INestedFilter
    {
        private readonly ItemMongoQueryBuilder _itemMongoQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IMongoFactory _mongoFactory;

        /// <summary>
        /// Created in Configure by the nested filter builder and walked in GetNestedSearchIds,
        /// where each child's ids are merged in.
        /// </summary>
        private List<INestedFilter> _nestedFilters;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public ItemMongoNestedFilter(ItemMongoQueryBuilder itemMongoQueryBuilder, IJsonConverter jsonConverter, INestedFilterBuilder nestedFilterBuilder,
            IMongoFactory mongoFactory)
        {
            _itemMongoQueryBuilder = itemMongoQueryBuilder;
            _jsonConverter = jsonConverter;
            _nestedFilterBuilder = nestedFilterBuilder;
            _mongoFactory = mongoFactory;
        }

        /// <summary>
        /// Protected virtual, so a subclass can run the same query against another collection or
        /// project other fields; PerformQuery reads all three.
        /// </summary>
        protected virtual string DbCollection => "items";
        protected virtual string DbOneProperty => "Item";
        protected virtual string DbNestedProjectionProperty => "Cases";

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

            // Children are unioned in one after another, so each id found by this search or by any
            // child appears exactly once; own [4, 6] plus a child's [6, 9] give [4, 6, 9].
            foreach (var c in _nestedFilters)
            {
                var results = c.GetNestedSearchIds();
                caseIds = caseIds.Union(results).ToList();
            }

            return caseIds;
        }

        public List<long> PerformQuery()
        {
            var searchModel = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            var offices = _jsonConverter.GetIdsFromStaticFieldList(searchModel.Fields, StringConstants.OfficeSelectionName);
            var fromOrgIds = _jsonConverter.GetIdsFromStaticFieldList(searchModel.Fields, StringConstants.FromOrgSelectionName, true);
            var custodyOrgIds = _jsonConverter.GetIdsFromStaticFieldList(searchModel.Fields, StringConstants.CustodyOrgSelectionName, true);
            var searchViewModel = searchModel.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, offices);
            searchViewModel.FromOrgIds = fromOrgIds;
            searchViewModel.CustodyOrgIds = custodyOrgIds;
            // The user id is stored on the builder before CreateQuery so the filter it returns is
            // built for that user.
            _itemMongoQueryBuilder.SetUserId(_savedSearch.UserId);
            var query = _itemMongoQueryBuilder.CreateQuery(searchViewModel, _savedSearch.OrganizationId, null);
            string hint = _itemMongoQueryBuilder.GetHint();
            // With a null or blank hint the modifiers document stays empty; otherwise the hint
            // goes out as $hint to steer which index Mongo uses.
            BsonDocument options = string.IsNullOrWhiteSpace(hint)
                ? new BsonDocument()
                : new BsonDocument("$hint", hint);
            var collection = _mongoFactory.GetCollection<BsonDocument>(DbCollection);
            var caseIds = new HashSet<long>();

            // History searches project the case array under the Item sub-document, and other
            // searches project it from the top level; .Result blocks until every document has been
            // read.
            var ids = _savedSearch.IsHistorySearch
                ? collection.Find(query, new FindOptions { Modifiers = options }).Project(doc => doc[DbOneProperty][DbNestedProjectionProperty]).ToListAsync().Result
                : collection.Find(query, new FindOptions { Modifiers = options }).Project(doc => doc[DbNestedProjectionProperty]).ToListAsync().Result;

            if (ids.Any())
            {
                // Every projected value must be a BSON array of 64-bit integers, because
                // AsBsonArray and AsInt64 throw InvalidCastException for other types; the HashSet
                // removes repeats across documents.
                foreach (var id in ids.SelectMany(entity => entity.AsBsonArray))
                {
                    caseIds.Add(id.AsInt64);
                }
            }

            return caseIds.ToList();
        }
    }
}
