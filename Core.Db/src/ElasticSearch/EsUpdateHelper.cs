/*
 * Keeps Elasticsearch indices in step with application data. One instance per view-model type T
 * resolves T's index name, builds a NEST client for it on first use, and writes documents through
 * indexing, partial updates, Painless scripts and update-by-query requests. Most write methods do
 * nothing unless the configuration's UseElasticSearch flag is set. After a write, the methods
 * check the response: the update methods turn a 404 into EsNotFoundException, and other failures
 * wait and call the same method again with a higher retryCount until a limit is passed. The
 * constructor also runs a one-time mapping check on the people index, so creating an instance can
 * throw.
 */
using AutoMapper;
using Elasticsearch.Net;
using MongoDB.Bson;
using Nest;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Db.ElasticSearch
{
    /// <summary>
    /// T chooses both the target index (through GetIndex) and the mapping target for the client.
    /// Only the four view-model types tested in GetIndex are accepted, and any other T makes the
    /// constructor throw.
    /// </summary>
    public class EsUpdateHelper<T> : IEsUpdateHelper<T> where T : class
    {

        /// <summary>
        /// Names the document property used as the Elasticsearch id for the notes type and as the
        /// field matched by the term queries in IncrementValue and RemoveField.
        /// </summary>
        public const string IdField = "Id";
        /// <summary>
        /// Serves as the client-side retry limit and as the server-side RetryOnConflict count.
        /// Retries stop only when retryCount &gt; 15, so a call that keeps failing makes 17
        /// attempts (retryCount 0 through 16) and waits 16 × 50 ms = 800 ms in total before
        /// throwing.
        /// </summary>
        private const int MaxRetries = 15;
        private const int SleepRetryTimeMs = 50;
        private const int NotFoundStatus = (int)HttpStatusCode.NotFound;
        /// <summary>
        /// Resolved once in the constructor from T, so the index name stays fixed for the
        /// instance's lifetime.
        /// </summary>
        private readonly string _indexName;
        public string IndexName { get => _indexName; }
        private readonly IElasticSearchConfig elasticSearchConfig;
        private readonly AutoMapper.IMapper mapper;

        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each distinct T has its
        /// own lock and flag. The people mapping check therefore runs once per T in the process,
        /// not once overall.
        /// </summary>
        private static readonly object peopleLock = new object();
        private static bool testedPeopleIndex = false;
        /// <summary>
        /// Created on the first call to GetESClient and reused afterwards, so every request from
        /// one instance shares a single connection pool.
        /// </summary>
        private ElasticClient client;
        public EsUpdateHelper(IElasticSearchConfig elasticSearchConfig, AutoMapper.IMapper mapper)
        {
            this.elasticSearchConfig = elasticSearchConfig;
            this.mapper = mapper;
            this._indexName = GetIndex();
            // Runs after _indexName is set. It builds its own untyped client because the cached
            // one is only created later, on demand.
            TestPeopleIndex();
        }

 

        /// <summary>
        /// Maps T to its configured index name by exact type comparison. Subclasses of the listed
        /// types do not match and fall through to the exception.
        /// </summary>
        public string GetIndex()
        {
            if(typeof(T) == typeof(ItemViewModelES)) return elasticSearchConfig.ItemsIndex;
            else if(typeof(T) == typeof(CaseViewModelES)) return elasticSearchConfig.CasesIndex;
            else if(typeof(T) == typeof(PersonViewModelES)) return elasticSearchConfig.PeopleIndex;
            else if(typeof(T) == typeof(NoteViewModelES)) return elasticSearchConfig.NotesIndex;
            else throw new Exception("Invalid index type requested " + typeof(T).Name);
        }
        public ElasticClient GetESClient()
        {
            // Builds the client lazily; later calls return the cached instance unchanged, so
            // changes to the configuration after the first call have no effect on this instance.
            if (this.client == null)
            {
                // set up connection
                IEnumerable<Uri> uri = elasticSearchConfig.ElasticSearchUri.Select(x => new Uri(x ?? ""));
                // The pool contains every configured node URI, and the true argument randomizes
                // the starting node.
                StaticConnectionPool connPool = new StaticConnectionPool(uri, true);

                ConnectionSettings settings;
                // All types share the same settings except the notes type, which also names
                // IdField explicitly as the id property.
                if (typeof(T) != typeof(NoteViewModelES))
                { 
                    // Mapping T to _indexName lets calls such as IndexDocumentAsync and
                    // IndexManyAsync omit the index. The identity field-name inferrer keeps C#
                    // property names as they are instead of camel-casing them, so script field
                    // names must use the same casing. Direct streaming is disabled so request and
                    // response bytes stay available on the response.
                    settings = new ConnectionSettings(connPool)
                            .DefaultMappingFor<T>(m => m.IndexName(_indexName))
                            .DefaultFieldNameInferrer(p => p)
                            .DisableDirectStreaming(true);
                }
                else
                {
                    settings = new ConnectionSettings(connPool)
                            .DefaultMappingFor<T>(m => m.IndexName(_indexName).IdProperty(IdField))
                            .DefaultFieldNameInferrer(p => p)
                            .DisableDirectStreaming(true);
                }
                client = new ElasticClient(settings);
            }
            return client;
        }


        public void CreateIndex()
        {
            var client = GetESClient();
            // AutoMap derives the field mappings from T's properties and attributes. The mappings
            // come from T, not from whatever is already stored in the index.
            client.Indices.Create(_indexName, cre => cre.Mappings(map => map.Map<T>(m => m.AutoMap())));
        }

        /// <summary>
        /// Converts a BSON document to T with AutoMapper and indexes it; the document's id comes
        /// from the client's id inference on T. A null document returns quietly.
        /// </summary>
        public async Task AddDocAsync(BsonDocument doc, bool waitForRefresh = false, int retryCount = 0)
        {
            if (doc == null) return;


            if (elasticSearchConfig.UseElasticSearch)
            {
                var esDoc = this.mapper.Map<T>(doc);
                var client = GetESClient();

                IndexResponse response;
                if (waitForRefresh)
                {
                    // Refresh.WaitFor makes the call return only after the document is visible to
                    // search, which lets callers query it right away.
                    response = await client.IndexAsync(esDoc, u => u.Index(_indexName).Refresh(Refresh.WaitFor));
                }
                else
                {
                    // Relies on the default index mapping set up in GetESClient, since no index is
                    // named here.
                    response = await client.IndexDocumentAsync(esDoc);
                }
                    

                if (!response.IsValid)
                {
                    // Each retry maps the BSON document again and calls this method with the same
                    // refresh choice. Once retryCount passes MaxRetries, the last response's
                    // exception is wrapped and thrown.
                    if (retryCount > MaxRetries) throw new Exception("Failed to index document", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await AddDocAsync(doc, waitForRefresh, ++retryCount);
                }
            }
        }

        /// <summary>
        /// Indexes a value already of type T, still passed through the mapper first, with the
        /// default refresh behaviour.
        /// </summary>
        public async Task AddDocAsync(T doc, int retryCount = 0)
        {
            if (doc == null) return;


            if (elasticSearchConfig.UseElasticSearch)
            {
                var esDoc = this.mapper.Map<T>(doc);
                var client = GetESClient();

                IndexResponse response = await client.IndexDocumentAsync(esDoc);

                if (!response.IsValid)
                {
                    if (retryCount > MaxRetries) throw new Exception("Failed to index document", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await AddDocAsync(doc, ++retryCount);
                }
            }
        }

        /// <summary>
        /// Bulk-indexes the mapped documents in a single request. An empty sequence sends nothing.
        /// </summary>
        public async Task AddDocsAsync(IEnumerable<BsonDocument> docs, int retryCount = 0)
        {
            if (docs != null && docs.Count() == 0) return;

            if (elasticSearchConfig.UseElasticSearch)
            {
                var convertedDocs = docs.Select(x => this.mapper.Map<T>(x)).ToList();
                var client = GetESClient();
                // The bulk response is not valid if any item failed. The retry then resends the
                // whole batch, including items that succeeded, which simply overwrites those
                // documents by id.
                BulkResponse response = await client.IndexManyAsync(convertedDocs);

                if (!response.IsValid)
                {
                    if (retryCount > MaxRetries) throw new Exception("Failed to index many documents", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    // The original sequence is passed again, so it is enumerated and mapped anew
                    // on every retry.
                    await AddDocsAsync(docs, ++retryCount);
                }
            }
        }
        /// <summary>
        /// Same bulk flow as the BSON overload, but sends the T values directly without mapping.
        /// </summary>
        public async Task AddDocsAsync(IEnumerable<T> docs, int retryCount = 0)
        {
            if (docs != null && docs.Count() == 0) return;

            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                BulkResponse response = await client.IndexManyAsync(docs);

                if (!response.IsValid)
                {
                    if (retryCount > MaxRetries) throw new Exception("Failed to index many documents", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await AddDocsAsync(docs, ++retryCount);
                }
            }
        }

        /// <summary>
        /// Checks that the people index maps AliasSoundexV2 as a text field with the tp_soundex
        /// analyzer, and throws EsNotFoundException otherwise. The flag is read once outside the
        /// lock so later constructions skip locking, then read again inside so only one thread runs
        /// the check.
        /// </summary>
        private void TestPeopleIndex()
        {
            if (testedPeopleIndex) return; //This is to avoid locks

            lock (peopleLock)
            {
                if (testedPeopleIndex) return;
                // The flag is set before the checks run. If a check throws, only that first
                // construction fails; later instances for the same T skip the test.
                testedPeopleIndex = true;
                IEnumerable<Uri> uri = elasticSearchConfig.ElasticSearchUri.Select(x => new Uri(x ?? ""));
                StaticConnectionPool connPool = new StaticConnectionPool(uri, true);

                ConnectionSettings settings = new ConnectionSettings(connPool)
                        .DisableDirectStreaming(true);
                ElasticClient client = new ElasticClient(settings);

                // Asks only for the mapping of that single field in the configured people index,
                // whatever T is.
                var mapping = client.Indices.GetFieldMapping<PersonViewModelES>(new Field("AliasSoundexV2"), u => u.Index(elasticSearchConfig.PeopleIndex));
                if (!mapping.IsValid) throw new EsNotFoundException("Update people index using postman! Check card 14935 on wrike! Mapping not found");
                if(!mapping.Indices[elasticSearchConfig.PeopleIndex].Mappings.TryGetValue("AliasSoundexV2", out var map))
                    throw new EsNotFoundException("Update people index using postman! Check card 14935 on wrike! No mapping for AliasSoundexV2");

                // The cast yields null when the field is mapped as something other than text, and
                // that case falls into the same exception as a wrong analyzer.
                var mapType = map.Mapping[new Field("AliasSoundexV2")] as TextProperty;
                if (mapType == null || mapType.Analyzer != "tp_soundex")
                    throw new EsNotFoundException($"Update people index using postman! Check card 14935 on wrike! Mapping is null or no analyzer: {mapType}");

                Console.WriteLine(mapType);
            }
        }

        /// <summary>
        /// Sends a partial update in which the mapped document is both the id source (through
        /// DocumentPath) and the body. Fields of the stored document that are absent from the body
        /// are kept.
        /// </summary>
        public async Task UpdateDocAsync(BsonDocument doc, bool waitForRefresh = false, int retryCount = 0)
        {
            if (doc == null) return;

            if (elasticSearchConfig.UseElasticSearch)
            {
                var esDoc = this.mapper.Map<T>(doc);
                var client = GetESClient();

                IUpdateResponse<T> response = null;
                if (waitForRefresh)
                {
                    response = await client.UpdateAsync(new DocumentPath<T>(esDoc), u => u.Index(_indexName).Doc(esDoc).Refresh(Refresh.WaitFor));
                }
                else
                {
                    response = await client.UpdateAsync(new DocumentPath<T>(esDoc), u => u.Index(_indexName).Doc(esDoc));
                }
                
                if (!response.IsValid)
                {
                    // A 404 means the document or index does not exist, so it is thrown at once
                    // without retrying. The message reads the source document's _id as a 64-bit
                    // integer.
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES UpdateDocAsync index: {GetIndex()} - Id: {doc.GetValue("_id").AsInt64} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries)
                    {
                        throw new Exception("Failed to update doc", response.OriginalException);
                    }
                    await Task.Delay(SleepRetryTimeMs);
                    await UpdateDocAsync(doc, waitForRefresh, ++retryCount);
                }
            }
        }

        /// <summary>
        /// Updates documents one request at a time, in order, and each document gets its own retry
        /// budget. The first exception stops the loop, and the updates already sent stay applied.
        /// </summary>
        public async Task UpdateDocsAsync(IEnumerable<BsonDocument> docs, bool waitForRefresh = false)
        {
            if (docs != null && docs.Count() == 0) return;

            if (elasticSearchConfig.UseElasticSearch)
            {
                foreach (var doc in docs)
                    await UpdateDocAsync(doc, waitForRefresh);
            }
        }

        /// <summary>
        /// Merges obj into the stored document with the given id. The index comes from the client's
        /// default mapping for T, and obj's serialized properties become the partial document.
        /// </summary>
        public async Task UpdatePartialDocAsync(long id, object obj, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                UpdateResponse<T> response = null;
                response = await client.UpdateAsync<T, object>(id, d => d.Doc(obj));

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES UpdatePartialDocAsync index: {GetIndex()} - Id: {id} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to update partial doc", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await UpdatePartialDocAsync(id, obj, retryCount: ++retryCount);
                }
            }
        }

        /// <summary>
        /// Applies the same partial object to each id in sequence, each with a fresh retry budget.
        /// The first failure ends the loop.
        /// </summary>
        public async Task UpdatePartialDocsAsync(List<long> ids, object obj)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                foreach (long id in ids)
                {
                    await UpdatePartialDocAsync(id, obj);

                }
            }
        }

        public async Task InsertItemToListAsync(long sourceId, string listName, long itemId, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                // listName is written into the script text, while the id travels as a script
                // parameter. Because of the contains check, the id appears at most once, so a
                // retry after an applied update adds nothing new. RetryOnConflict lets the server
                // re-run the script on version conflicts, and Refresh.True makes the change
                // searchable before the call returns.
                UpdateResponse<T> response = await client.UpdateAsync(new DocumentPath<T>(sourceId), d =>
                    d.Script(sn => sn
                    .Source($"if (!ctx._source.{listName}.contains(params.elem)){{ctx._source.{listName}.add(params.elem)}}")
                     .Params(u => u
                         .Add("elem", itemId)
                     ))
                    .RetryOnConflict(MaxRetries)
                    .Refresh(Refresh.True)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to insert item to elastic search list", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await InsertItemToListAsync(sourceId, listName, itemId, retryCount: ++retryCount);
                }
            }
        }

        public async Task InsertItemsToListAsync(long sourceId, string listName, long[] itemIds, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                // addAll has no contains check, so ids already in the list are appended again.
                // Unlike the single-item version, no refresh is requested.
                UpdateResponse<T> response = await client.UpdateAsync(new DocumentPath<T>(sourceId), d =>
                    d.Script(sn => sn
                    .Source("ctx._source." + listName + ".addAll(params.elem)")
                     .Params(u => u
                         .Add("elem", itemIds)
                     ))
                    .RetryOnConflict(MaxRetries)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to insert item to elastic search list", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await InsertItemsToListAsync(sourceId, listName, itemIds, retryCount: ++retryCount);
                }
            }
        }

        /// <summary>
        /// Appends any serializable value to the named list field. The value goes in as the script
        /// parameter elem, with no duplicate check and no refresh.
        /// </summary>
        public async Task InsertObjectToListAsync<U>(long sourceId, string listName, U addedObj, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                UpdateResponse<T> response = await client.UpdateAsync(new DocumentPath<T>(sourceId), d =>
                    d.Script(sn => sn
                    .Source("ctx._source." + listName + ".add(params.elem)")
                     .Params(u => u
                         .Add("elem", addedObj)
                     ))
                    .RetryOnConflict(MaxRetries)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to insert object into elastic search list", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await InsertObjectToListAsync(sourceId, listName, addedObj, retryCount: ++retryCount);
                }
            }
        }

        public void InsertObjectToList<U>(long sourceId, string listName, U addedObj, int retryCount = 0, bool addMultipleValues = false)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                // With addMultipleValues, addedObj is expected to be a collection whose elements
                // are appended one by one. For example, a List<long> of {5, 6} adds two entries
                // instead of one nested list.
                var addStatement = addMultipleValues ? "addAll" : "add";

                var client = GetESClient();
                UpdateResponse<T> response = client.Update(new DocumentPath<T>(sourceId), d =>
                    d.Script(sn => sn
                    .Source($"ctx._source.{listName}.{addStatement}(params.elem)")
                     .Params(u => u
                         .Add("elem", addedObj)
                     ))
                    .RetryOnConflict(MaxRetries)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to insert object into elastic search list", response.OriginalException);
                    // Waits synchronously because this method is not async. The retry passes the
                    // same addMultipleValues choice through.
                    Task.Delay(SleepRetryTimeMs).Wait();
                    InsertObjectToList(sourceId, listName, addedObj, retryCount: ++retryCount, addMultipleValues: addMultipleValues);
                }
            }
        }

        public async Task RemoveItemFromListAsync(long sourceId, string listName, long removedId, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                // indexOf finds the first match, so each call removes only one occurrence. A list
                // holding 7 twice still holds one 7 afterwards. If the id is absent, the script
                // changes nothing and the request still succeeds.
                UpdateResponse<T> response = await client.UpdateAsync(new DocumentPath<T>(sourceId), d =>
                    d.Script(sn => sn
                    .Source($"if (ctx._source.{listName}.contains(params.elem)){{ctx._source.{listName}.remove(ctx._source.{listName}.indexOf(params.elem))}}")
                     .Params(u => u
                         .Add("elem", removedId)
                     ))
                    .RetryOnConflict(MaxRetries)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to remove from elastic search list", response.OriginalException);
                    Thread.Sleep(SleepRetryTimeMs);
                    await RemoveItemFromListAsync(sourceId, listName, removedId, retryCount: ++retryCount);
                }
            }
        }

        /// <summary>
        /// A zero increment skips the request entirely. The amount is written into the script
        /// source, so a value of -2 yields "ctx._source.NotesAmount+=-2;" and works as a decrement.
        /// </summary>
        public async Task IncrementValueAsync(long sourceId, string fieldName, int incValue = 1, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch && incValue != 0)
            {
                var client = GetESClient();

                // RetryOnConflict covers concurrent writers on the server, and Refresh.True makes
                // the new value searchable before the call returns.
                UpdateResponse<T> response = await client.UpdateAsync(new DocumentPath<T>(sourceId), d =>
                    d.Script(sn => sn
                    .Source($"ctx._source.{fieldName}+={incValue};")
                    ).RetryOnConflict(MaxRetries)
                    .Refresh(Refresh.True)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to increment elastic search value", response.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await IncrementValueAsync(sourceId, fieldName, incValue, ++retryCount);
                }
            }
        }

        /// <summary>
        /// Unlike the async version, this targets documents by a term query on the Id field through
        /// update-by-query, capped at ESMaxUpdateSize documents. doRefresh chooses whether the
        /// index is refreshed afterwards.
        /// </summary>
        public void IncrementValue(long sourceId, string fieldName, int incValue = 1, int retryCount = 0, bool doRefresh = true)
        {
            if (elasticSearchConfig.UseElasticSearch && incValue != 0)
            {
                ElasticClient client = GetESClient();

                // A query that matches nothing is not an error for update-by-query, so a missing
                // document produces no exception here; the 404 branch reacts only to a not-found
                // status from the server.
                UpdateByQueryResponse response = client.UpdateByQuery<T>(u => u
                    .Query(q => q.Term(IdField, sourceId))
                    .MaximumDocuments(Helpers.ModelConstants.ESMaxUpdateSize)
                    .Script(sn => sn
                    .Source($"ctx._source.{fieldName}+={incValue};")
                    ).Conflicts(Conflicts.Abort)
                    .Refresh(doRefresh)
                    );

                if (!response.IsValid)
                {
                    if (response.ServerError != null && response.ServerError.Status == NotFoundStatus)
                    {
                        throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", response.OriginalException);
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to increment elastic search value", response.OriginalException);
                    Task.Delay(SleepRetryTimeMs).Wait();
                    IncrementValue(sourceId, fieldName, incValue, ++retryCount, doRefresh);
                }
            }
        }

        /// <summary>
        /// Two separate requests, with the count raised and refreshed first, then the id appended.
        /// If the second request throws, the count has already been raised and stays raised.
        /// </summary>
        public void AddNote(long entityId, long noteId)
        {
            this.IncrementValue(entityId, "NotesAmount", 1, 0, true);  //didnt do notes in batch - care!
            this.InsertObjectToList<long>(sourceId: entityId, listName: "Notes", noteId);
        }

        /// <summary>
        /// The count rises by the number of ids, and addAll appends them as individual entries.
        /// With an empty list the increment is skipped, but the empty addAll request is still sent.
        /// </summary>
        public void AddNotes(long entityId, List<long> noteIds)
        {
            this.IncrementValue(entityId, "NotesAmount", noteIds.Count, 0, false);
            this.InsertObjectToList<List<long>>(sourceId: entityId, listName: "Notes", noteIds, 0, true);
        }

        /// <summary>
        /// A null list does nothing. Otherwise the ids are processed one request at a time, each
        /// starting from the given retryCount, so a nonzero value shortens every id's retry budget.
        /// </summary>
        public async Task RemoveFieldFromMany(List<long> sourceIds, string fieldName, int retryCount = 0)
        {
            if (sourceIds != null)
            {
                if (elasticSearchConfig.UseElasticSearch)
                {
                    foreach (var sourceId in sourceIds)
                    {
                        await this.RemoveField(sourceId, fieldName, retryCount);
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the key from the matching document's source through update-by-query on the Id
        /// field. The index is named explicitly, and refresh runs afterwards. Removing a key that
        /// is not present leaves the document unchanged.
        /// </summary>
        public async Task RemoveField(long sourceId, string fieldName, int retryCount = 0)
        {
            if (elasticSearchConfig.UseElasticSearch)
            {
                var client = GetESClient();
                UpdateByQueryResponse result = await client.UpdateByQueryAsync<T>(u => u
                    .Query(q => q.Term(IdField, sourceId))
                    .MaximumDocuments(Helpers.ModelConstants.ESMaxUpdateSize)
                    .Index(GetIndex())
                    .Script($"ctx._source.remove(\"{fieldName}\")")
                    .Conflicts(Conflicts.Abort)
                    .Refresh(true)
                );

                if (!result.IsValid)
                {
                    if (result.ServerError != null)
                    {
                        if (result.ServerError.Status == NotFoundStatus)
                        {
                            throw new EsNotFoundException($"ES InsertItemToListAsync index: {GetIndex()} - Id: {sourceId} not found!", result.OriginalException);
                        }
                    }
                    if (retryCount > MaxRetries) throw new Exception("Failed to Remove the field '" + fieldName + "'", result.OriginalException);
                    await Task.Delay(SleepRetryTimeMs);
                    await this.RemoveField(sourceId, fieldName, ++retryCount);
                }
            }
        }

        /// <summary>
        /// Runs the given Painless script over item documents whose Id is in the set and whose
        /// creating or custody organization equals orgId; items outside that organization are left
        /// untouched even when listed. The query is typed to ItemViewModelES whatever T is, and
        /// since no index is named, the index is resolved from the supplied client's settings.
        /// </summary>
        public async Task<UpdateByQueryResponse> ExecuteInIterations(ElasticClient client, IEnumerable<long> Ids, string script, long orgId, Dictionary<string, object> scriptParams = null, int retryCount = 0)
        {
            var result = await client.UpdateByQueryAsync<ItemViewModelES>(u =>
                    u.Query(q => q
                        .Terms(q => q
                            .Field(c => c.Id)
                            .Terms(Ids)
                        ) && (q
                            .Term(q => q.CreatingOrgId, orgId)
                            || q.Term(q => q.CustodyOrgId, orgId))
                        )
                    .MaximumDocuments(Helpers.ModelConstants.ESMaxUpdateSize)
                    .Script(sn => sn
                        .Source(script)
                        .Params(v =>
                        {
                            // Copies every caller parameter into the script. A null dictionary
                            // sends the script without parameters.
                            if (scriptParams != null)
                            {
                                foreach (var param in scriptParams)
                                {
                                    v = v.Add(param.Key, param.Value);
                                }
                            }
                            return v;
                        }))
                    .Conflicts(Conflicts.Abort)
                    .Refresh(true)
                );

            if (!result.IsValid)
            {
                // On the final failure the message adds the server's status and error text when
                // the server returned one.
                if (retryCount > MaxRetries)
                {
                    var errorMessage = "Error updating items in elastic search";
                    if (result.ServerError != null)
                    {
                        errorMessage += $"{Environment.NewLine}Error Status: {result.ServerError.Status}";
                        errorMessage += $"{Environment.NewLine}" + $"Server Error: {result.ServerError.Error}";
                    }
                    throw new Exception(errorMessage, result.OriginalException);
                }

                // The whole id set is retried, because a failed or aborted request may leave ids
                // unprocessed that are not listed as failures. There is no delay between these
                // retries, and the returned result is from the last attempt only.
                result = await ExecuteInIterations(client, Ids, script, orgId, scriptParams, ++retryCount);
            }
            return result;
        }

        /// <summary>
        /// Same flow as ExecuteInIterations but over case documents, limited to those whose
        /// OrganizationId equals orgId.
        /// </summary>
        public async Task<UpdateByQueryResponse> ExecuteCasesInIterations(ElasticClient client, IEnumerable<long> Ids, string script, long orgId, Dictionary<string, object> scriptParams = null, int retryCount = 0)
        {
            var result = await client.UpdateByQueryAsync<CaseViewModelES>(u =>
                    u.Query(q => q
                        .Terms(q => q
                            .Field(c => c.Id)
                            .Terms(Ids)
                        ) && q
                            .Term(q => q.OrganizationId, orgId)
                        )
                    .MaximumDocuments(Helpers.ModelConstants.ESMaxUpdateSize)
                    .Script(sn => sn
                        .Source(script)
                        .Params(v =>
                        {
                            if (scriptParams != null)
                            {
                                foreach (var param in scriptParams)
                                {
                                    v = v.Add(param.Key, param.Value);
                                }
                            }
                            return v;
                        }))
                    .Conflicts(Conflicts.Abort)
                    .Refresh(true)
                );

            if (!result.IsValid)
            {
                // This variant's final error carries only the generic message and the original
                // exception, with no server status. Retries follow immediately, with no delay.
                if (retryCount > MaxRetries) throw new Exception("Error updating items in elastic search", result.OriginalException);

                result = await ExecuteCasesInIterations(client, Ids, script, orgId, scriptParams, ++retryCount);
            }
            return result;
        }
    }
}
