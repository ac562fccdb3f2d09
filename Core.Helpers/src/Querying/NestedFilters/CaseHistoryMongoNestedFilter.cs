/*
 * Resolves a saved search into ids by querying a Mongo collection (caseHistory by default) built
 * by the case-history query builder. It reads an id array off each matching document, then merges
 * in the ids of every child filter. Configure must run first: it stores the saved search and
 * client date context that PerformQuery reads, and it eagerly builds the child filters that
 * GetNestedSearchIds walks recursively. A subclass can point the same logic at another collection
 * or other field names by overriding the three protected properties.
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
    public class CaseHistoryMongoNestedFilter : INestedFilter
    {
        private readonly CaseHistoryMongoQueryBuilder _caseHistoryMongoQueryBuilder;
        private readonly IJsonConverter _jsonConverter;
        private readonly INestedFilterBuilder _nestedFilterBuilder;
        private readonly IMongoFactory _mongoFactory;

        private List<INestedFilter> _nestedFilters;
        private SavedSearch _savedSearch;
        private string _clientDate;
        private string _clientTz;
        private long _timeZoneOffset;

        public CaseHistoryMongoNestedFilter(CaseHistoryMongoQueryBuilder caseHistoryMongoQueryBuilder, IJsonConverter jsonConverter, INestedFilterBuilder nestedFilterBuilder, IMongoFactory mongoFactory)
        {
            _caseHistoryMongoQueryBuilder = caseHistoryMongoQueryBuilder;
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
                // ToList materialises the result after each merge, so it stays a deduplicated
                // list. For example, own [5,7] plus child [7,9] gives [5,7,9].
                results = results.Union(nf.GetNestedSearchIds()).ToList();
            }

            return results;
        }

        public List<long> PerformQuery()
        {
            // A HashSet, so an id found in several matching documents is returned only once.
            var ids = new HashSet<long>();

            var parameters = _jsonConverter.ConvertToModel<SavedSearchParamsViewModel>(_savedSearch.SearchParameters);
            var officeIds = _jsonConverter.GetIdsFromStaticFieldList(parameters.Fields, StringConstants.OfficeSelectionName);
            var caseOfficerIds = _jsonConverter.GetCaseOfficerIdsFromStaticFieldList(parameters.Fields);

            var searchModel = parameters.ToSearchViewModel(_clientDate, _clientTz, _timeZoneOffset, officeIds, caseOfficerIds);

            var query = _caseHistoryMongoQueryBuilder.CreateQuery(searchModel, _savedSearch.OrganizationId, null);
            var hint = _caseHistoryMongoQueryBuilder.GetHint();
            // A blank hint yields an empty modifiers document, which means no hint. Otherwise the
            // $hint modifier names the index for the server to use.
            var hintObject = string.IsNullOrWhiteSpace(hint) ? new BsonDocument() : new BsonDocument("$hint", hint);
            var col = _mongoFactory.GetCollection<BsonDocument>(DbCollection);

            Expression<Func<BsonDocument, BsonValue>> projection;
            // For history searches the id array sits inside the Case sub-document (Case.Items).
            // Otherwise it is the top-level Items field.
            if (_savedSearch.IsHistorySearch)
            {
                projection = doc => doc[DbOneProperty][DbManyProperty];
            }
            else
            {
                projection = doc => doc[DbManyProperty];
            }

            // .Result blocks the calling thread until the async cursor has been drained into a
            // list.
            var list = col.Find(query, new FindOptions { Modifiers = hintObject})
                .Project(projection)
                .ToListAsync()
                .Result;

            if (list.Any())
            {
                // Each projected value must be a BSON array of 64-bit integers. AsBsonArray and
                // AsInt64 throw InvalidCastException for any other BSON type, including 32-bit
                // ints.
                foreach (var id in list.SelectMany(entity => entity.AsBsonArray))
                {
                    ids.Add(id.AsInt64);
                }
            }

            return ids.ToList();
        }

        /// <summary>
        /// These are overridable so a subclass can reuse the query and projection against another
        /// collection. DbManyProperty names the id array, and DbOneProperty names the sub-document
        /// that holds it for history searches.
        /// </summary>
        protected virtual string DbCollection => "caseHistory";

        protected virtual string DbManyProperty => "Items";

        protected virtual string DbOneProperty => "Case";
    }
}
