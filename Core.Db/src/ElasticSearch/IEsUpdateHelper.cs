/*
 * Contract for changing documents in an Elasticsearch index, keyed by a long source id and generic
 * over the document type T. Operations come in single and batch forms: counter increments, adding
 * to or removing from list fields, whole or partial writes from BSON or T, and field removal. Most
 * writes are async and take a retryCount defaulting to 0; AddNote, AddNotes,
 * UpdatePartialDocsAsync and UpdateDocsAsync have none. GetESClient exposes the NEST ElasticClient
 * that the two update-by-query methods take as their first argument.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections;
using Newtonsoft.Json;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Bson;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using Microsoft.EntityFrameworkCore;
using Nest;

namespace Core.Db.ElasticSearch;

public interface IEsUpdateHelper<T>
{
    Task IncrementValueAsync(long sourceId, string fieldName, int incValue = 1, int retryCount = 0);

    /// <summary>
    /// The only synchronous increment; doRefresh defaults to true, while the async form has no
    /// refresh option.
    /// </summary>
    void IncrementValue(long sourceId, string fieldName, int incValue = 1, int retryCount = 0, bool doRefresh = true);

    Task InsertItemToListAsync(long sourceId, string listName, long itemId, int retryCount = 0);

    Task InsertItemsToListAsync(long sourceId, string listName, long[] itemIds, int retryCount = 0);

    Task AddDocAsync(BsonDocument doc, bool waitForRefresh = false, int retryCount = 0);

    Task AddDocsAsync(IEnumerable<BsonDocument> docs, int retryCount = 0);

    Task AddDocAsync(T doc, int retryCount = 0);

    Task AddDocsAsync(IEnumerable<T> docs, int retryCount = 0);

    Task UpdatePartialDocAsync(long id, object obj, int retryCount = 0);

    Task UpdatePartialDocsAsync(List<long> ids, object obj);

    Task InsertObjectToListAsync<U>(long sourceId, string listName, U addedObj, int retryCount = 0);

    ElasticClient GetESClient();

    Task RemoveItemFromListAsync(long sourceId, string listName, long removedId, int retryCount = 0);

    Task UpdateDocAsync(BsonDocument doc, bool waitForRefresh = false, int retryCount = 0);

    Task UpdateDocsAsync(IEnumerable<BsonDocument> docs, bool waitForRefresh = false);

    void AddNote(long entityId, long noteId);

    void AddNotes(long entityId, List<long> noteIds);

    Task RemoveFieldFromMany(List<long> sourceIds, string fieldName, int retryCount = 0);

    Task RemoveField(long sourceId, string fieldName, int retryCount = 0);

    /// <summary>
    /// Runs a script as update-by-query over the given ids for one organization; scriptParams may
    /// be null, and the Cases variant has the same signature.
    /// </summary>
    Task<UpdateByQueryResponse> ExecuteInIterations(ElasticClient client, IEnumerable<long> Ids, string script, long orgId, Dictionary<string, object>? scriptParams = null, int retryCount = 0);

    Task<UpdateByQueryResponse> ExecuteCasesInIterations(ElasticClient client, IEnumerable<long> Ids, string script, long orgId, Dictionary<string, object>? scriptParams = null, int retryCount = 0);

}
