// Stand-in for a MongoDB collection on a server: keeps the documents in memory as BsonDocuments and runs
// the filters, updates, sorts and projections that the driver renders, so the tests use it in place of the
// real database. The calls the code does not make (distinct, counts other than CountDocuments, deletes, upserts,
// FindOneAndReplace/Delete, indexes, map-reduce) and unknown operators or stages throw NotSupportedException;
// the other overloads (those that take a session, change streams) are left to the driver's base class, which
// throws NotImplementedException.
#pragma warning disable CS0618, CS0672 // MongoCollectionBase and the Count/MapReduce members are marked obsolete
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using MongoDB.Driver.Core.Clusters;
using MongoDB.Driver.Core.Connections;
using MongoDB.Driver.Core.Servers;
using MongoDB.Driver.Search;
using Q = Stubs.Mongo.InMemoryMongoQuery;

namespace Stubs.Mongo
{
    public class InMemoryMongoCollection<TDocument> : MongoCollectionBase<TDocument>
    {
        private static readonly IBsonSerializerRegistry Registry = BsonSerializer.SerializerRegistry;
        /// <summary>
        /// A fixed connection id that the bulk write exceptions report; unlike a real collection,
        /// no server or open connection lies behind it.
        /// </summary>
        private static readonly ConnectionId Connection = new ConnectionId(new ServerId(new ClusterId(), new DnsEndPoint("localhost", 27017)));
        private readonly List<BsonDocument> _documents;
        private readonly string _databaseName;

        /// <summary>
        /// A collection over the given list of documents; collections that share the list see the same
        /// documents. The list is the lock for every operation.
        /// </summary>
        public InMemoryMongoCollection(string collectionName, List<BsonDocument> documents, string databaseName)
        {
            _documents = documents;
            _databaseName = databaseName;
            CollectionNamespace = new CollectionNamespace(databaseName, collectionName);
            DocumentSerializer = BsonSerializer.LookupSerializer<TDocument>();
        }

        public override CollectionNamespace CollectionNamespace { get; }
        public override IMongoDatabase Database => InMemoryMongoFactory.Client.GetDatabase(_databaseName);
        public override IBsonSerializer<TDocument> DocumentSerializer { get; }
        public override IMongoIndexManager<TDocument> Indexes => throw Q.Unsupported(nameof(Indexes));
        public override IMongoSearchIndexManager SearchIndexes => throw Q.Unsupported(nameof(SearchIndexes));
        /// <summary>
        /// Default settings that no operation here reads, so a read concern, write concern or
        /// similar setting has no effect, unlike in the driver.
        /// </summary>
        public override MongoCollectionSettings Settings { get; } = new MongoCollectionSettings();

        /// <summary>
        /// The driver's OfType gives a view of the collection filtered by type discriminator; here
        /// it throws NotSupportedException.
        /// </summary>
        public override IFilteredMongoCollection<TDerived> OfType<TDerived>() => throw Q.Unsupported(nameof(OfType));
        /// <summary>
        /// The driver returns a new collection that carries the given read preference or write
        /// concern; this returns the same instance and ignores the argument.
        /// </summary>
        public override IMongoCollection<TDocument> WithReadPreference(ReadPreference readPreference) => this;
        public override IMongoCollection<TDocument> WithWriteConcern(WriteConcern writeConcern) => this;

        // ---- reads ----

        public override IAsyncCursor<TProjection> FindSync<TProjection>(FilterDefinition<TDocument> filter, FindOptions<TDocument, TProjection> options, CancellationToken cancellationToken)
        {
            var (projection, serializer) = Projector(options?.Projection);
            lock (_documents)
            {
                var hits = Query(Render(filter), Render(options?.Sort), options?.Skip ?? 0, options?.Limit);
                return new InMemoryCursor<TProjection>(hits.Select(i => Output(_documents[i], projection, serializer)).ToList());
            }
        }

        public override Task<IAsyncCursor<TProjection>> FindAsync<TProjection>(FilterDefinition<TDocument> filter, FindOptions<TDocument, TProjection> options, CancellationToken cancellationToken)
            => Run(() => FindSync(filter, options, cancellationToken));

        public override long CountDocuments(FilterDefinition<TDocument> filter, CountOptions options, CancellationToken cancellationToken)
        {
            lock (_documents)
            {
                return Query(Render(filter), null, options?.Skip ?? 0, options?.Limit).Count;
            }
        }

        public override Task<long> CountDocumentsAsync(FilterDefinition<TDocument> filter, CountOptions options, CancellationToken cancellationToken)
            => Run(() => CountDocuments(filter, options, cancellationToken));

        public override Task<long> CountAsync(FilterDefinition<TDocument> filter, CountOptions options, CancellationToken cancellationToken)
            => throw Q.Unsupported(nameof(CountAsync));

        public override Task<IAsyncCursor<TField>> DistinctAsync<TField>(FieldDefinition<TDocument, TField> field, FilterDefinition<TDocument> filter, DistinctOptions options, CancellationToken cancellationToken)
            => throw Q.Unsupported(nameof(DistinctAsync));

        // The stages $match, $sort, $skip, $limit, $project, $unwind, $addFields and $group. Collations
        // are not applied: strings compare by code point.
        public override IAsyncCursor<TResult> Aggregate<TResult>(PipelineDefinition<TDocument, TResult> pipeline, AggregateOptions options, CancellationToken cancellationToken)
        {
            // The options, such as a collation or allowDiskUse, are ignored, and the cancellation
            // token is never checked, whereas a server would apply them.
            var rendered = pipeline.Render(Args());
            List<BsonDocument> docs;
            lock (_documents)
            {
                docs = _documents.ToList();
            }
            foreach (var stage in rendered.Documents)
            {
                var arg = stage[0];
                switch (stage.GetElement(0).Name)
                {
                    case "$match": docs = docs.Where(d => Q.Matches(d, arg.AsBsonDocument)).ToList(); break;
                    case "$sort": docs = docs.OrderBy(d => d, Q.SortComparer(arg.AsBsonDocument)).ToList(); break;
                    case "$skip": docs = docs.Skip(arg.ToInt32()).ToList(); break;
                    case "$limit": docs = docs.Take(arg.ToInt32()).ToList(); break;
                    case "$project": docs = docs.Select(d => Q.Project(d, arg.AsBsonDocument)).ToList(); break;
                    case "$unwind": docs = docs.SelectMany(d => Q.Unwind(d, arg)).ToList(); break;
                    case "$addFields": docs = docs.Select(d => Q.AddFields(d, arg.AsBsonDocument)).ToList(); break;
                    case "$group": docs = Q.Group(docs, arg.AsBsonDocument); break;
                    default: throw Q.Unsupported("the aggregation stage " + stage.GetElement(0).Name);
                }
            }
            return new InMemoryCursor<TResult>(docs.Select(d => Deserialize(d, rendered.OutputSerializer)).ToList());
        }

        public override Task<IAsyncCursor<TResult>> AggregateAsync<TResult>(PipelineDefinition<TDocument, TResult> pipeline, AggregateOptions options, CancellationToken cancellationToken)
            => Run(() => Aggregate(pipeline, options, cancellationToken));

        // ---- find-and-modify ----

        public override TProjection FindOneAndUpdate<TProjection>(FilterDefinition<TDocument> filter, UpdateDefinition<TDocument> update, FindOneAndUpdateOptions<TDocument, TProjection> options, CancellationToken cancellationToken)
        {
            options ??= new FindOneAndUpdateOptions<TDocument, TProjection>();
            var (projection, serializer) = Projector(options.Projection);
            lock (_documents)
            {
                // Options such as a collation, hint or maxTime are ignored here, unlike on a
                // server; only the projection, sort, return choice, upsert flag and array filters
                // are read.
                var outcome = Modify(Render(filter), RenderUpdate(update, options.ArrayFilters), false, options.IsUpsert, false, Render(options.Sort));
                return Output(options.ReturnDocument == ReturnDocument.After ? outcome.After : outcome.Before, projection, serializer);
            }
        }

        public override Task<TProjection> FindOneAndUpdateAsync<TProjection>(FilterDefinition<TDocument> filter, UpdateDefinition<TDocument> update, FindOneAndUpdateOptions<TDocument, TProjection> options, CancellationToken cancellationToken)
            => Run(() => FindOneAndUpdate(filter, update, options, cancellationToken));

        public override Task<TProjection> FindOneAndReplaceAsync<TProjection>(FilterDefinition<TDocument> filter, TDocument replacement, FindOneAndReplaceOptions<TDocument, TProjection> options, CancellationToken cancellationToken)
            => throw Q.Unsupported(nameof(FindOneAndReplaceAsync));

        public override Task<TProjection> FindOneAndDeleteAsync<TProjection>(FilterDefinition<TDocument> filter, FindOneAndDeleteOptions<TDocument, TProjection> options, CancellationToken cancellationToken)
            => throw Q.Unsupported(nameof(FindOneAndDeleteAsync));

        // ---- writes: the driver's InsertOne/InsertMany/UpdateOne/UpdateMany/ReplaceOne
        // all come here through BulkWrite and turn its result or MongoBulkWriteException into their own ----

        public override BulkWriteResult<TDocument> BulkWrite(IEnumerable<WriteModel<TDocument>> requests, BulkWriteOptions options, CancellationToken cancellationToken)
        {
            var models = requests.ToList();
            long matched = 0, inserted = 0, modified = 0;
            var errors = new List<BulkWriteError>();
            int done = 0;
            lock (_documents)
            {
                for (; done < models.Count && (errors.Count == 0 || options?.IsOrdered == false); done++)
                {
                    try
                    {
                        Outcome outcome = null;
                        switch (models[done])
                        {
                            case InsertOneModel<TDocument> m: Insert(ToStored(m.Document, true)); inserted++; break;
                            case UpdateOneModel<TDocument> m: outcome = Modify(Render(m.Filter), RenderUpdate(m.Update, m.ArrayFilters), false, m.IsUpsert, false); break;
                            case UpdateManyModel<TDocument> m: outcome = Modify(Render(m.Filter), RenderUpdate(m.Update, m.ArrayFilters), false, m.IsUpsert, true); break;
                            case ReplaceOneModel<TDocument> m: outcome = Modify(Render(m.Filter), ToStored(m.Replacement, false), true, m.IsUpsert, false); break;
                            default: throw Q.Unsupported(models[done].GetType().Name);
                        }
                        matched += outcome?.Matched ?? 0;
                        modified += outcome?.Modified ?? 0;
                    }
                    catch (InMemoryWriteFailure failure)
                    {
                        var category = failure.Code == 11000 ? ServerErrorCategory.DuplicateKey : ServerErrorCategory.Uncategorized;
                        errors.Add(Create<BulkWriteError>(done, category, failure.Code, failure.Message, new BsonDocument()));
                    }
                }
            }
            // The upserts list is always empty and the deleted count zero, because this collection
            // neither upserts nor deletes.
            var result = new BulkWriteResult<TDocument>.Acknowledged(models.Count, matched, 0, inserted, modified, models.Take(done).ToList(), new List<BulkWriteUpsert>());
            if (errors.Count > 0)
            {
                throw new MongoBulkWriteException<TDocument>(Connection, result, errors, null, models.Skip(done));
            }
            return result;
        }

        public override Task<BulkWriteResult<TDocument>> BulkWriteAsync(IEnumerable<WriteModel<TDocument>> requests, BulkWriteOptions options, CancellationToken cancellationToken)
            => Run(() => BulkWrite(requests, options, cancellationToken));

        // ---- not supported ----

        public override Task<IAsyncCursor<TResult>> MapReduceAsync<TResult>(BsonJavaScript map, BsonJavaScript reduce, MapReduceOptions<TDocument, TResult> options, CancellationToken cancellationToken)
            => throw Q.Unsupported(nameof(MapReduceAsync));

        // ---- helpers; the callers hold the lock ----

        private sealed class Outcome
        {
            public long Matched, Modified;
            public BsonDocument Before, After;
        }

        private List<int> Query(BsonDocument filter, BsonDocument sort = null, long skip = 0, long? limit = null)
        {
            var hits = Enumerable.Range(0, _documents.Count).Where(i => Q.Matches(_documents[i], filter));
            if (sort != null && sort.ElementCount > 0)
            {
                hits = hits.OrderBy(i => _documents[i], Q.SortComparer(sort));
            }
            hits = hits.Skip((int)skip);
            return (limit is long n && n != 0 ? hits.Take((int)Math.Abs(n)) : hits).ToList();
        }

        // Updates (or replaces, when replace is set) the first match in sort order, or every match when multi
        // is set; stored documents are swapped for new ones, never changed in place.
        private Outcome Modify(BsonDocument filter, BsonDocument update, bool replace, bool upsert, bool multi, BsonDocument sort = null)
        {
            if (upsert)
            {
                throw Q.Unsupported("upserts");
            }
            var outcome = new Outcome();
            var hits = Query(filter, sort, 0, multi ? null : 1);
            foreach (var i in hits)
            {
                var before = _documents[i];
                var after = (BsonDocument)(replace ? update : before).DeepClone();
                if (replace && !after.Contains("_id"))
                {
                    after.InsertAt(0, new BsonElement("_id", before["_id"]));
                }
                if (!replace)
                {
                    Q.ApplyUpdate(after, update);
                }
                if (Q.Compare(after.GetValue("_id", null), before["_id"]) != 0)
                {
                    throw new InMemoryWriteFailure(66, "Performing an update on the path '_id' would modify the immutable field '_id'");
                }
                outcome.Matched++;
                if (!after.Equals(before))
                {
                    outcome.Modified++;
                    _documents[i] = after;
                }
                outcome.Before ??= before;
                outcome.After ??= _documents[i];
            }
            return outcome;
        }

        private void Insert(BsonDocument doc)
        {
            if (doc.TryGetValue("_id", out var id))
            {
                doc.Remove("_id");
            }
            id ??= ObjectId.GenerateNewId();
            doc.InsertAt(0, new BsonElement("_id", id));
            if (_documents.Any(d => Q.Compare(d["_id"], id) == 0))
            {
                throw new InMemoryWriteFailure(11000, $"E11000 duplicate key error collection: {CollectionNamespace.FullName} index: _id_ dup key: {{ _id: {id} }}");
            }
            _documents.Add(doc);
        }

        // Serializes a document to store; on insert, first gives it a generated id as the driver does.
        private BsonDocument ToStored(TDocument document, bool assignId)
        {
            if (assignId && DocumentSerializer is IBsonIdProvider ids && ids.GetDocumentId(document, out var id, out _, out var generator)
                && generator != null && generator.IsEmpty(id))
            {
                ids.SetDocumentId(document, generator.GenerateId(this, document));
            }
            return (BsonDocument)document.ToBsonDocument(DocumentSerializer).DeepClone();
        }

        private RenderArgs<TDocument> Args(bool forFind = false) => new RenderArgs<TDocument>(DocumentSerializer, Registry, renderForFind: forFind);

        private BsonDocument Render(FilterDefinition<TDocument> filter) => filter?.Render(Args()) ?? new BsonDocument();

        private BsonDocument Render(SortDefinition<TDocument> sort) => sort?.Render(Args());

        private BsonDocument RenderUpdate(UpdateDefinition<TDocument> update, IEnumerable<ArrayFilterDefinition> arrayFilters)
        {
            if (arrayFilters != null && arrayFilters.Any())
            {
                throw Q.Unsupported("arrayFilters");
            }
            return update.Render(Args()) as BsonDocument ?? throw Q.Unsupported("update pipelines");
        }

        private (BsonDocument, IBsonSerializer<TProjection>) Projector<TProjection>(ProjectionDefinition<TDocument, TProjection> projection)
        {
            if (projection == null)
            {
                return (null, DocumentSerializer as IBsonSerializer<TProjection> ?? BsonSerializer.LookupSerializer<TProjection>());
            }
            var rendered = projection.Render(Args(true));
            return (rendered.Document, rendered.ProjectionSerializer);
        }

        private static TProjection Output<TProjection>(BsonDocument doc, BsonDocument projection, IBsonSerializer<TProjection> serializer)
            => doc == null ? default : Deserialize(Q.Project(doc, projection), serializer);

        private static T Deserialize<T>(BsonDocument doc, IBsonSerializer<T> serializer)
        {
            using var reader = new BsonDocumentReader(doc);
            return serializer.Deserialize(BsonDeserializationContext.CreateRoot(reader));
        }

        // The driver's result type for write errors has internal constructors only.
        private static T Create<T>(params object[] args)
            => (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, args, null);

        /// <summary>
        /// Runs the call synchronously, so the task is already finished when it is returned and
        /// errors come back as a faulted task rather than a throw. The cancellation token passed to
        /// the async methods is never observed, unlike the driver, which can cancel a pending
        /// operation.
        /// </summary>
        private static Task<T> Run<T>(Func<T> action)
        {
            try
            {
                return Task.FromResult(action());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }
    }

    // A cursor with a single batch holding every result.
    internal sealed class InMemoryCursor<T> : IAsyncCursor<T>
    {
        private readonly List<T> _items;
        private bool _moved;

        public InMemoryCursor(List<T> items) => _items = items;

        public IEnumerable<T> Current => _moved ? _items : throw new InvalidOperationException("Call MoveNext first.");

        /// <summary>
        /// The driver's cursor fetches further batches from the server; here the first call yields
        /// every result at once, and every later call returns false.
        /// </summary>
        public bool MoveNext(CancellationToken cancellationToken = default)
        {
            bool first = !_moved;
            _moved = true;
            return first;
        }

        public Task<bool> MoveNextAsync(CancellationToken cancellationToken = default) => Task.FromResult(MoveNext(cancellationToken));

        /// <summary>
        /// Nothing to release here, unlike the driver's cursor, which kills its server cursor on
        /// dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
