/*
 * Turns a saved search into ids by running a query built by CaseMongoQueryBuilder against the
 * Mongo cases collection and collecting the id array projected from each match. Child filters from
 * the nested-filter builder add their ids recursively through GetNestedSearchIds. Configure sets
 * the saved search, client date context and children, and it has to be called before either query
 * method. The three protected properties let a subclass swap the collection, the projected array
 * field or the sub-document used for history searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Core.Db.Models;
using Core.Db.Mongo;
using Core.Helpers.General;
using Core.Helpers.Extensions;
using Core.Helpers.GeneralViewModels;
using Core.Helpers.Querying.Mongo;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Core.Helpers.Querying.NestedFilters
{
    public class CaseMongoNestedFilter : INestedFilter
    {
        private readonly CaseMongoQueryBuilder _caseMongoQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IMongoFactory _mongoFactory;

        private List<INestedFilter> _nestedFilters;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public CaseMongoNestedFilter(CaseMongoQueryBuilder caseMongoQueryBuilder, IJsonConverter jsonConverter, INestedFilterBuilder nestedFilterBuilder, IMongoFactory mongoFactory)
        {
            _caseMongoQueryBuilder = caseMongoQueryBuilder;
            _jsonConverter = jsonConverter;
            _nestedFilterBuilder = nestedFilterBuilder;
            _mongoFactory = mongoFactory;
        }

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
            var results = PerformQuery();

            foreach (var nf in _nestedFilters)
            {
                // Each merge is materialised straight away with ToList, keeping duplicates out.
                // For example, own [3,4] and a child's [4,8] end as [3,4,8].
                results = results.Union(nf.GetNestedSearchIds()).ToList();
            }

            return results;
        }

        public List<long> PerformQuery()
        {
            // The set removes ids that appear in more than one matching document.
            var ids = new HashSet<long>();

            var parameters = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            var officeIds = _jsonConverter.GetIdsFromStaticFieldList(parameters.Fields, StringConstants.OfficeSelectionName);
            var caseOfficerIds = _jsonConverter.GetCaseOfficerIdsFromStaticFieldList(parameters.Fields);

            var searchModel = parameters.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, officeIds, caseOfficerIds);

            var query = _caseMongoQueryBuilder.CreateQuery(searchModel, _savedSearch.OrganizationId, null);
            var hint = _caseMongoQueryBuilder.GetHint();
            // An empty BsonDocument adds no modifiers when the builder gives a blank hint.
            // Otherwise {$hint: name} steers the server to that index.
            var hintObject = string.IsNullOrWhiteSpace(hint) ? new BsonDocument() : new BsonDocument("$hint", hint);
            var col = _mongoFactory.GetCollection<BsonDocument>(DbCollection);

            Expression<Func<BsonDocument, BsonValue>> projection;
            // History searches keep the ids under Case.Items. Other searches read Items directly
            // from the document root.
            if (_savedSearch.IsHistorySearch)
            {
                projection = doc => doc[DbOneProperty][DbNestedProjectionProperty];
            }
            else
            {
                projection = doc => doc[DbNestedProjectionProperty];
            }

            // The async call is waited on with .Result, so this method blocks until every matching
            // document is read.
            var list = col.Find(query, new FindOptions { Modifiers = hintObject})
                .Project(projection)
                .ToListAsync()
                .Result;

            if (list.Any())
            {
                // Every projected value is read as a BSON array, and every element as an Int64.
                // Any other BSON type, such as a 32-bit int, throws InvalidCastException.
                foreach (var id in list.SelectMany(entity => entity.AsBsonArray))
                {
                    ids.Add(id.AsInt64);
                }
            }

            return ids.ToList();
        }

        /// <summary>
        /// Overriding these lets a subclass target another collection. DbNestedProjectionProperty
        /// is the id array, and DbOneProperty is its parent for history searches.
        /// </summary>
        protected virtual string DbCollection => "cases";

        protected virtual string DbNestedProjectionProperty => "Items";

        protected virtual string DbOneProperty => "Case";
    }
}
