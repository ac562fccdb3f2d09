// Stand-in for an Elasticsearch 7.17 server: an in-process HTTP server on 127.0.0.1 that keeps indices,
// mappings and documents in memory and answers the REST calls NEST 7.17.5 makes for Core.Db and Core.Helpers
// (cluster info, index create, field-mapping reads, document index/get/update, bulk, search, count, scroll,
// msearch, update-by-query). Queries are evaluated over
// the stored _source; Painless scripts are acknowledged but never run. Anything else answers 400 naming it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Stubs.Elasticsearch
{
    public sealed class ElasticsearchStandIn : IDisposable
    {
        private sealed record Doc(JsonObject Source, long Version, long SeqNo);

        private sealed class Index
        {
            public JsonObject Mappings = new JsonObject();
            public OrderedDictionary<string, Doc> Docs = new OrderedDictionary<string, Doc>();
            public long SeqNo;
        }

        private sealed record Hit(string Index, string Id, Doc Doc);

        private sealed class ScrollState
        {
            public List<JsonNode> Hits;
            public int Pos;
            public int Size;
        }

        // A document, or one element of a nested array reached through Prefix (its full field path).
        private sealed record Ctx(string Id, JsonNode Node, string Prefix = null, Ctx Parent = null);

        private sealed class EsError(int status, string type, string reason, string index = null) : Exception(reason)
        {
            public int Status => status;
            public string Type => type;
            public string Index => index;
        }

        private static readonly HashSet<string> SearchKeys = new HashSet<string>
        {
            "query", "from", "size", "sort", "_source", "track_total_hits", "aggs", "aggregations"
        };

        private static readonly HashSet<string> FieldQueries = new HashSet<string>
        {
            "term", "terms", "match", "match_phrase", "match_phrase_prefix", "range", "prefix", "wildcard"
        };

        private const string InfoJson = """
            {"name":"standin","cluster_name":"standin","cluster_uuid":"standin","version":{"number":"7.17.5","build_flavor":"default",
            "build_type":"docker","build_hash":"8d61b4f7ddf931f219e3745f295ed2bbc50c8e84","build_date":"2022-06-23T21:57:28.736740635Z",
            "build_snapshot":false,"lucene_version":"8.11.1","minimum_wire_compatibility_version":"6.8.0",
            "minimum_index_compatibility_version":"6.0.0-beta1"},"tagline":"You Know, for Search"}
            """;

        private const string ByQueryJson = """
            {"took":1,"timed_out":false,"total":0,"updated":0,"deleted":0,"batches":1,"version_conflicts":0,"noops":0,
            "retries":{"bulk":0,"search":0},"throttled_millis":0,"requests_per_second":-1.0,"throttled_until_millis":0,"failures":[]}
            """;

        private readonly object gate = new object();
        private readonly Dictionary<string, Index> indices = new Dictionary<string, Index>();
        private readonly Dictionary<string, ScrollState> scrolls = new Dictionary<string, ScrollState>();
        private readonly List<string> requests = new List<string>();
        private HttpListener listener;

        /// <summary>Base address to give NEST, e.g. http://127.0.0.1:41234/ (set by Start).</summary>
        public string Uri { get; private set; }

        /// <summary>Every request received so far, as "METHOD /path?query".</summary>
        public IReadOnlyList<string> Requests
        {
            get
            {
                lock (gate) return requests.ToList();
            }
        }

        /// <summary>Starts listening on 127.0.0.1 at a free port.</summary>
        public ElasticsearchStandIn Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var l = new HttpListener();
                l.Prefixes.Add($"http://127.0.0.1:{port}/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException) when (attempt < 20)
                {
                    l.Close();
                    continue;
                }
                listener = l;
                Uri = $"http://127.0.0.1:{port}/";
                _ = Task.Run(() => Loop(l));
                return this;
            }
        }

        public void Dispose()
        {
            listener?.Close();
            listener = null;
        }

        /// <summary>Creates an index directly, with an optional create-index JSON body (settings and mappings).</summary>
        public void CreateIndex(string name, string body = null)
        {
            lock (gate) CreateIdx(name, body == null ? null : (JsonObject)JsonNode.Parse(body));
        }

        private async Task Loop(HttpListener l)
        {
            try
            {
                while (l.IsListening)
                {
                    var c = await l.GetContextAsync();
                    _ = Task.Run(() => Serve(c));
                }
            }
            catch (Exception)
            {
                // The listener was closed by Dispose.
            }
        }

        private async Task Serve(HttpListenerContext c)
        {
            var req = c.Request;
            string text, raw = req.RawUrl ?? "/", path = raw.Split('?')[0];
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                text = await reader.ReadToEndAsync();
            }
            int status;
            JsonNode body;
            try
            {
                lock (gate)
                {
                    requests.Add(req.HttpMethod + " " + raw);
                    var segs = path.Split('/', StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToArray();
                    (status, body) = Route(req.HttpMethod, segs, req.QueryString, text, path);
                }
            }
            catch (Exception e)
            {
                var err = e as EsError ?? new EsError(400, "parse_exception", e.GetType().Name + ": " + e.Message);
                (status, body) = (err.Status, ErrorBody(err));
            }
            var res = c.Response;
            try
            {
                res.StatusCode = status;
                res.AddHeader("X-Elastic-Product", "Elasticsearch");
                res.ContentType = "application/json; charset=UTF-8";
                if (req.HttpMethod != "HEAD")
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
                    res.ContentLength64 = bytes.Length;
                    await res.OutputStream.WriteAsync(bytes);
                }
                res.Close();
            }
            catch (Exception)
            {
                res.Abort();
            }
        }

        private (int, JsonNode) Route(string m, string[] s, NameValueCollection q, string text, string path)
        {
            int n = s.Length;
            string a = n > 0 ? s[0] : "", b = n > 1 ? s[1] : null, id = n > 2 ? s[2] : null;
            bool read = m == "GET" || m == "POST", write = m == "PUT" || m == "POST";
            if (n == 0 && (m == "GET" || m == "HEAD")) return (200, JsonNode.Parse(InfoJson));
            if (a == "_search" && b == "scroll" && read) return (200, ScrollNext(Body(text), q, id));
            if (n == 1 && read)
            {
                switch (a)
                {
                    case "_search": return (200, Search(null, q, Body(text)));
                    case "_count": return (200, Count(null, Body(text)));
                    case "_msearch": return (200, MultiSearch(null, q, text));
                    case "_bulk": return (200, Bulk(null, text));
                }
            }
            if (n == 0 || (a.StartsWith('_') && a != "_all")) throw Unsupported(m, path);
            switch (b)
            {
                case null when m == "PUT":
                    return (200, CreateIdx(a, Body(text)));
                case "_doc" when n == 3 && write:
                    return PutDoc(a, id, Body(text) ?? throw Bad("request body is required"));
                case "_doc" when n == 2 && m == "POST":
                    return PutDoc(a, null, Body(text) ?? throw Bad("request body is required"));
                case "_doc" when n == 3 && m == "GET":
                    return GetDoc(a, id);
                case "_update" when n == 3 && m == "POST":
                    return UpdateDoc(a, id, Body(text) ?? throw Bad("request body is required"));
                case "_search" when n == 2 && read:
                    return (200, Search(a, q, Body(text)));
                case "_count" when n == 2 && read:
                    return (200, Count(a, Body(text)));
                case "_msearch" when n == 2 && read:
                    return (200, MultiSearch(a, q, text));
                case "_bulk" when n == 2 && write:
                    return (200, Bulk(a, text));
                case "_update_by_query" when n == 2 && m == "POST":
                    return (200, UpdateByQuery(a, q, Body(text)));
                case "_mapping" when n == 4 && s[2] == "field" && m == "GET":
                    return (200, FieldMapping(a, s[3]));
            }
            throw Unsupported(m, path);
        }

        private static JsonObject Body(string text) =>
            string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text) as JsonObject ?? throw Bad("request body must be a JSON object");

        private static EsError Bad(string reason) => new EsError(400, "illegal_argument_exception", reason);

        private static EsError Parsing(string reason) => new EsError(400, "parsing_exception", reason);

        private static EsError Unsupported(string method, string path) =>
            Bad($"Elasticsearch stand-in does not support [{method} {path}]");

        private static EsError IndexMissing(string index) =>
            new EsError(404, "index_not_found_exception", $"no such index [{index}]", index);

        private static JsonObject ErrorBody(EsError e)
        {
            var cause = new JsonObject { ["type"] = e.Type, ["reason"] = e.Message };
            if (e.Index != null)
            {
                cause["index_uuid"] = "_na_";
                cause["index"] = e.Index;
            }
            var error = (JsonObject)cause.DeepClone();
            error["root_cause"] = new JsonArray(cause);
            return new JsonObject { ["error"] = error, ["status"] = e.Status };
        }

        // ---- indices and mappings ----

        private JsonObject CreateIdx(string name, JsonObject body)
        {
            // Only names with upper-case letters or a leading underscore are rejected here.
            // Elasticsearch also rejects names containing characters such as \ / * ? " < > | space
            // , or #, names starting with - or +, and the names . and .., so this stub accepts
            // names that Elasticsearch would refuse.
            if (name != name.ToLowerInvariant() || name.StartsWith('_'))
            {
                throw new EsError(400, "invalid_index_name_exception", $"Invalid index name [{name}], must be lowercase and must not start with '_'", name);
            }
            if (indices.ContainsKey(name)) throw new EsError(400, "resource_already_exists_exception", $"index [{name}/standin] already exists", name);
            // The mappings are kept exactly as given and are never extended. Indexing a document
            // adds no dynamic mappings here, unlike Elasticsearch, where new fields in an indexed
            // document are added to the index mapping and then show up in field-mapping reads.
            indices[name] = new Index { Mappings = body?["mappings"]?.DeepClone() as JsonObject ?? new JsonObject() };
            return new JsonObject { ["acknowledged"] = true, ["shards_acknowledged"] = true, ["index"] = name };
        }

        private Index Ensure(string name)
        {
            if (!indices.ContainsKey(name)) CreateIdx(name, null);
            return indices[name];
        }

        // Index names from a comma list with * patterns and _all; a missing plain name throws.
        private List<string> Resolve(string expr)
        {
            var r = new List<string>();
            foreach (var part in (expr ?? "_all").Split(','))
            {
                if (part == "_all" || part.Contains('*')) r.AddRange(indices.Keys.Where(k => Glob(part == "_all" ? "*" : part).IsMatch(k)));
                else if (indices.ContainsKey(part)) r.Add(part);
                else throw IndexMissing(part);
            }
            return r.Distinct().ToList();
        }

        private JsonObject FieldMapping(string expr, string fields)
        {
            var r = new JsonObject();
            foreach (var name in Resolve(expr))
            {
                var flat = new List<(string Full, string Leaf, JsonNode Map)>();
                FlattenMapping(indices[name].Mappings["properties"] as JsonObject, "", flat);
                var found = new JsonObject();
                foreach (var f in fields.Split(','))
                {
                    foreach (var x in flat.Where(x => Glob(f).IsMatch(x.Full) && !found.ContainsKey(x.Full)))
                    {
                        found[x.Full] = new JsonObject { ["full_name"] = x.Full, ["mapping"] = new JsonObject { [x.Leaf] = x.Map?.DeepClone() } };
                    }
                }
                r[name] = new JsonObject { ["mappings"] = found };
            }
            return r;
        }

        private static void FlattenMapping(JsonObject props, string prefix, List<(string, string, JsonNode)> flat)
        {
            foreach (var p in props ?? new JsonObject())
            {
                string full = prefix + p.Key;
                if (p.Value?["properties"] is JsonObject inner)
                {
                    FlattenMapping(inner, full + ".", flat);
                    continue;
                }
                flat.Add((full, p.Key, p.Value));
                foreach (var sub in p.Value?["fields"] as JsonObject ?? new JsonObject())
                {
                    flat.Add((full + "." + sub.Key, sub.Key, sub.Value));
                }
            }
        }

        // ---- documents ----

        private static JsonObject DocResult(string index, string id, Doc d, string result, bool noop = false)
        {
            var r = new JsonObject { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["_version"] = d.Version, ["result"] = result };
            r["_shards"] = new JsonObject { ["total"] = noop ? 0 : 2, ["successful"] = noop ? 0 : 1, ["failed"] = 0 };
            r["_seq_no"] = d.SeqNo;
            r["_primary_term"] = 1;
            return r;
        }

        private (int, JsonNode) PutDoc(string index, string id, JsonObject source)
        {
            var ix = Ensure(index);
            // A generated id here is the first 20 hex digits of a random Guid. Elasticsearch also
            // generates 20-character ids, but they use a URL-safe Base64 alphabet.
            id ??= Guid.NewGuid().ToString("N")[..20];
            bool exists = ix.Docs.TryGetValue(id, out var old);
            var d = new Doc((JsonObject)source.DeepClone(), exists ? old.Version + 1 : 1, ix.SeqNo++);
            ix.Docs[id] = d;
            return (exists ? 200 : 201, DocResult(index, id, d, exists ? "updated" : "created"));
        }

        private (int, JsonNode) GetDoc(string index, string id)
        {
            if (!indices.TryGetValue(index, out var ix)) throw IndexMissing(index);
            if (!ix.Docs.TryGetValue(id, out var d)) return (404, new JsonObject { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["found"] = false });
            return (200, new JsonObject
            {
                ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["_version"] = d.Version, ["_seq_no"] = d.SeqNo,
                ["_primary_term"] = 1, ["found"] = true, ["_source"] = d.Source.DeepClone()
            });
        }

        // A partial doc is merged deeply (doc_as_upsert or upsert create a missing doc); a script is never run.
        private (int, JsonNode) UpdateDoc(string index, string id, JsonObject body)
        {
            var ix = Ensure(index);
            var doc = body["doc"] as JsonObject;
            if (doc == null && body["script"] == null)
            {
                throw new EsError(400, "action_request_validation_exception", "Validation Failed: 1: script or doc is missing;");
            }
            if (!ix.Docs.TryGetValue(id, out var old))
            {
                var upsert = body["upsert"] as JsonObject ?? (body["doc_as_upsert"]?.GetValue<bool>() == true ? doc : null);
                if (upsert == null) throw new EsError(404, "document_missing_exception", $"[_doc][{id}]: document missing", index);
                return PutDoc(index, id, upsert);
            }
            var merged = (JsonObject)old.Source.DeepClone();
            if (doc != null) Merge(merged, doc);
            // Any script makes the update answer "noop" with the old version and seq_no, and the
            // stored document stays unchanged. Elasticsearch runs the script and answers "updated"
            // with a new version unless the script itself chooses a noop.
            if (body["script"] != null || JsonNode.DeepEquals(merged, old.Source)) return (200, DocResult(index, id, old, "noop", true));
            var d = new Doc(merged, old.Version + 1, ix.SeqNo++);
            ix.Docs[id] = d;
            return (200, DocResult(index, id, d, "updated"));
        }

        private static void Merge(JsonObject target, JsonObject patch)
        {
            foreach (var p in patch)
            {
                if (p.Value is JsonObject po && target[p.Key] is JsonObject to) Merge(to, po);
                else target[p.Key] = p.Value?.DeepClone();
            }
        }

        private JsonObject Bulk(string defaultIndex, string text)
        {
            var lines = text.Split('\n').Where(l => l.Trim().Length > 0).ToList();
            var items = new JsonArray();
            bool errors = false;
            for (int i = 0; i < lines.Count; i++)
            {
                var action = JsonNode.Parse(lines[i]) as JsonObject;
                if (action == null || action.Count != 1) throw Bad($"Malformed action/metadata line [{i + 1}]");
                var (op, meta) = action.First();
                // An action other than index or update fails the whole request with 400.
                // Elasticsearch also accepts create and delete actions in a bulk body.
                if (op is not ("index" or "update"))
                {
                    throw Bad($"Elasticsearch stand-in does not support the bulk action [{op}]");
                }
                string index = meta?["_index"]?.GetValue<string>() ?? defaultIndex ?? throw Bad("Validation Failed: 1: index is missing;");
                string id = meta?["_id"] == null ? null : Str(meta["_id"]);
                var source = ++i < lines.Count ? JsonNode.Parse(lines[i]) as JsonObject : null;
                if (source == null) throw Bad($"Malformed bulk request: [{op}] without a source line");
                int status;
                JsonNode result;
                try
                {
                    (status, result) = op == "index"
                        ? PutDoc(index, id, source)
                        : UpdateDoc(index, id ?? throw Bad("Validation Failed: 1: id is missing;"), source);
                }
                catch (EsError e)
                {
                    errors = true;
                    var error = (JsonObject)ErrorBody(e)["error"].DeepClone();
                    error.Remove("root_cause");
                    (status, result) = (e.Status, new JsonObject { ["_index"] = index, ["_type"] = "_doc", ["_id"] = id, ["error"] = error });
                }
                result["status"] = status;
                items.Add(new JsonObject { [op] = result });
            }
            return new JsonObject { ["took"] = 1, ["errors"] = errors, ["items"] = items };
        }

        // ---- search ----

        private List<Hit> Matching(string expr, JsonNode query)
        {
            var hits = new List<Hit>();
            foreach (var name in Resolve(expr))
            {
                foreach (var p in indices[name].Docs)
                {
                    if (query == null || Eval(query, new Ctx(p.Key, p.Value.Source))) hits.Add(new Hit(name, p.Key, p.Value));
                }
            }
            return hits;
        }

        private static int Int(JsonNode n, int fallback) =>
            n == null ? fallback : (int)(Num(n) ?? throw Bad($"[{n.ToJsonString()}] is not a number"));

        private static JsonNode Param(NameValueCollection q, string name) => q[name] == null ? null : JsonValue.Create(q[name]);

        private JsonObject Search(string expr, NameValueCollection q, JsonObject body)
        {
            body ??= new JsonObject();
            foreach (var p in body.Where(p => !SearchKeys.Contains(p.Key)))
            {
                throw Parsing($"Elasticsearch stand-in does not support search option [{p.Key}]");
            }
            bool scroll = q["scroll"] != null;
            // from + size is never checked against a result window. Elasticsearch rejects a search
            // whose from + size exceeds index.max_result_window, which is 10000 by default.
            int from = Int(body["from"] ?? Param(q, "from"), 0), size = Int(body["size"] ?? Param(q, "size"), 10);
            var hits = Sort(Matching(expr, body["query"]), body["sort"]);
            var docs = hits.Skip(from).Select(h => HitJson(h, body["_source"])).ToList();
            var r = Response(docs.Take(size), hits.Count, scroll ? JsonValue.Create(true) : body["track_total_hits"]);
            if ((body["aggs"] ?? body["aggregations"]) is JsonObject aggs)
            {
                r["aggregations"] = Aggs(aggs, hits.Select(h => new Ctx(h.Id, h.Doc.Source)).ToList(), q["typed_keys"] == "true");
            }
            if (scroll)
            {
                // Scroll contexts here never expire and are never removed: the scroll keep-alive
                // is ignored, and clearing a scroll with DELETE on _search/scroll is answered as
                // unsupported. In Elasticsearch a context is freed once its keep-alive passes or
                // when it is cleared.
                string id = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
                scrolls[id] = new ScrollState { Hits = docs, Pos = Math.Min(size, docs.Count), Size = size };
                r["_scroll_id"] = id;
            }
            return r;
        }

        private static JsonObject Response(IEnumerable<JsonNode> page, int total, JsonNode track)
        {
            var hits = new JsonObject();
            if (Kind(track) != JsonValueKind.False)
            {
                int limit = Kind(track) == JsonValueKind.True ? int.MaxValue : Int(track, 10000);
                hits["total"] = new JsonObject { ["value"] = Math.Min(total, limit), ["relation"] = total > limit ? "gte" : "eq" };
            }
            var list = new JsonArray(page.ToArray());
            // Every hit scores 1.0, and max_score is 1.0 whenever the page has hits. Elasticsearch
            // computes relevance scores and gives a null max_score when sorting by a field without
            // tracking scores.
            hits["max_score"] = list.Count > 0 ? 1.0 : null;
            hits["hits"] = list;
            var shards = new JsonObject { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 };
            return new JsonObject { ["took"] = 1, ["timed_out"] = false, ["_shards"] = shards, ["hits"] = hits };
        }

        private static JsonNode HitJson(Hit h, JsonNode sourceSpec)
        {
            var r = new JsonObject { ["_index"] = h.Index, ["_type"] = "_doc", ["_id"] = h.Id, ["_score"] = 1.0 };
            var src = FilterSource(h.Doc.Source, sourceSpec);
            if (src != null) r["_source"] = src;
            return r;
        }

        private JsonObject ScrollNext(JsonObject body, NameValueCollection q, string pathId)
        {
            string id = pathId ?? q["scroll_id"] ?? body?["scroll_id"]?.GetValue<string>() ?? throw Bad("Validation Failed: 1: scrollId is missing;");
            if (!scrolls.TryGetValue(id, out var s)) throw new EsError(404, "search_context_missing_exception", $"No search context found for id [{id}]");
            var page = s.Hits.Skip(s.Pos).Take(s.Size).Select(h => h.DeepClone()).ToList();
            s.Pos += page.Count;
            var r = Response(page, s.Hits.Count, JsonValue.Create(true));
            r["_scroll_id"] = id;
            return r;
        }

        private JsonObject Count(string expr, JsonObject body)
        {
            foreach (var p in (body ?? new JsonObject()).Where(p => p.Key != "query"))
            {
                throw Parsing($"Elasticsearch stand-in does not support count option [{p.Key}]");
            }
            var r = new JsonObject { ["count"] = Matching(expr, body?["query"]).Count };
            r["_shards"] = new JsonObject { ["total"] = 1, ["successful"] = 1, ["skipped"] = 0, ["failed"] = 0 };
            return r;
        }

        private JsonObject MultiSearch(string defaultIndex, NameValueCollection q, string text)
        {
            var lines = text.Split('\n').Where(l => l.Trim().Length > 0).ToList();
            var responses = new JsonArray();
            var qs = new NameValueCollection(q);
            qs.Remove("scroll");
            for (int i = 0; i + 1 < lines.Count; i += 2)
            {
                try
                {
                    var header = JsonNode.Parse(lines[i]) as JsonObject ?? new JsonObject();
                    var index = header["index"] == null ? defaultIndex : string.Join(",", List(header["index"]).Select(Str));
                    var r = Search(index, qs, Body(lines[i + 1]));
                    r["status"] = 200;
                    responses.Add(r);
                }
                catch (EsError e)
                {
                    responses.Add(ErrorBody(e));
                }
            }
            return new JsonObject { ["took"] = 1, ["responses"] = responses };
        }

        // update_by_query counts the matching documents without running its script.
        private JsonObject UpdateByQuery(string expr, NameValueCollection q, JsonObject body)
        {
            foreach (var p in (body ?? new JsonObject()).Where(p => p.Key is not ("query" or "script" or "max_docs" or "conflicts")))
            {
                throw Parsing($"Elasticsearch stand-in does not support update-by-query option [{p.Key}]");
            }
            var hits = Matching(expr, body?["query"]).Take(Int(body?["max_docs"] ?? Param(q, "max_docs"), int.MaxValue)).ToList();
            var r = (JsonObject)JsonNode.Parse(ByQueryJson);
            r["total"] = hits.Count;
            r["updated"] = hits.Count;
            return r;
        }

        // ---- sort and _source ----

        private static List<Hit> Sort(List<Hit> hits, JsonNode sort)
        {
            var keys = new List<(string Field, bool Desc)>();
            foreach (var item in List(sort))
            {
                var (field, spec) = item is JsonObject o && o.Count == 1 ? o.First() : KeyValuePair.Create(Str(item), (JsonNode)null);
                string order = spec is JsonObject so ? so["order"]?.GetValue<string>() : spec?.GetValue<string>();
                // _score and _doc sort keys are dropped, so hits without other keys keep the order
                // of resolved indices and then insertion order. Elasticsearch sorts by descending
                // relevance score by default.
                if (field != "_score" && field != "_doc") keys.Add((StripKeyword(field), order == "desc"));
            }
            if (keys.Count == 0) return hits;
            // Ascending sorts use a field's smallest value, descending its largest; documents without one go last.
            var values = hits.ToDictionary(h => h, h => keys.Select(k =>
            {
                var vs = Values(new Ctx(h.Id, h.Doc.Source), k.Field).Where(v => v is JsonValue).ToList();
                vs.Sort(Compare);
                return vs.Count == 0 ? null : k.Desc ? vs[^1] : vs[0];
            }).ToArray());
            return hits.OrderBy(h => h, Comparer<Hit>.Create((x, y) =>
            {
                for (int i = 0; i < keys.Count; i++)
                {
                    JsonNode a = values[x][i], b = values[y][i];
                    int c = a == null ? (b == null ? 0 : 1) : b == null ? -1 : keys[i].Desc ? Compare(b, a) : Compare(a, b);
                    if (c != 0) return c;
                }
                return 0;
            })).ToList();
        }

        private static JsonObject FilterSource(JsonObject src, JsonNode spec)
        {
            if (Kind(spec) == JsonValueKind.False) return null;
            var inc = new List<Regex>();
            var exc = new List<Regex>();
            if (spec is JsonObject o)
            {
                inc.AddRange(List(o["includes"] ?? o["include"]).Select(x => Glob(Str(x))));
                exc.AddRange(List(o["excludes"] ?? o["exclude"]).Select(x => Glob(Str(x))));
            }
            else if (spec != null && Kind(spec) != JsonValueKind.True)
            {
                inc.AddRange(List(spec).Select(x => Glob(Str(x))));
            }
            return Prune(src, "", inc, exc, inc.Count == 0);
        }

        private static JsonObject Prune(JsonObject o, string prefix, List<Regex> inc, List<Regex> exc, bool included)
        {
            var r = new JsonObject();
            foreach (var p in o)
            {
                string path = prefix + p.Key;
                if (exc.Any(x => x.IsMatch(path))) continue;
                bool keep = included || inc.Any(x => x.IsMatch(path));
                if (p.Value is JsonObject child)
                {
                    var c = Prune(child, path + ".", inc, exc, keep);
                    if (keep || c.Count > 0) r[p.Key] = c;
                }
                else if (p.Value is JsonArray arr && arr.Any(e => e is JsonObject))
                {
                    var items = arr.Select(e => e is JsonObject eo ? Prune(eo, path + ".", inc, exc, keep) : keep ? e?.DeepClone() : null)
                        .Where(e => e != null && (keep || e is JsonObject { Count: > 0 })).ToArray();
                    if (keep || items.Length > 0) r[p.Key] = new JsonArray(items);
                }
                else if (keep)
                {
                    r[p.Key] = p.Value?.DeepClone();
                }
            }
            return r;
        }

        // ---- query evaluation ----

        private static IEnumerable<JsonNode> List(JsonNode n) => n == null ? Enumerable.Empty<JsonNode>() : n is JsonArray a ? a : new[] { n };

        private static string StripKeyword(string field) => field.EndsWith(".keyword") ? field[..^8] : field;

        // All values at a dotted path, descending into objects and into every element of arrays.
        private static List<JsonNode> Values(Ctx c, string field)
        {
            var r = new List<JsonNode>();
            if (field == "_id") return new List<JsonNode> { JsonValue.Create(c.Id) };
            for (var x = c; x != null; x = x.Parent)
            {
                if (x.Prefix == null || field.StartsWith(x.Prefix + "."))
                {
                    Walk(x.Node, (x.Prefix == null ? field : field[(x.Prefix.Length + 1)..]).Split('.'), 0, r);
                    break;
                }
            }
            return r;
        }

        private static void Walk(JsonNode node, string[] parts, int i, List<JsonNode> r)
        {
            if (node is JsonArray a)
            {
                foreach (var e in a) Walk(e, parts, i, r);
            }
            else if (node != null && i == parts.Length)
            {
                r.Add(node);
            }
            else if (node is JsonObject o)
            {
                // A key may itself contain dots, so every split of the remaining path is tried.
                for (int j = i; j < parts.Length; j++)
                {
                    if (o.TryGetPropertyValue(string.Join('.', parts, i, j - i + 1), out var child)) Walk(child, parts, j + 1, r);
                }
            }
        }

        private bool Eval(JsonNode query, Ctx c)
        {
            if (query is not JsonObject o || o.Count != 1) throw Parsing("query malformed, expected one clause: " + query?.ToJsonString());
            var (name, arg) = o.First();
            var a = arg as JsonObject ?? new JsonObject();
            switch (name)
            {
                case "bool":
                    return Bool(a, c);
                case "function_score":
                    // function_score only filters by its inner query, and its functions,
                    // score_mode, boost_mode and min_score are ignored. Elasticsearch applies
                    // these to the score and drops hits below min_score.
                    return a["query"] == null || Eval(a["query"], c);
                case "nested":
                    string path = a["path"]?.GetValue<string>() ?? throw Parsing("[nested] requires 'path' field");
                    return Values(c, path).OfType<JsonObject>().Any(e => Eval(a["query"], new Ctx(c.Id, e, path, c)));
                case "exists":
                    return Values(c, StripKeyword(Str(a["field"]))).Count > 0;
            }
            if (!FieldQueries.Contains(name)) throw Parsing($"Elasticsearch stand-in does not support query [{name}]");
            var fieldProp = a.FirstOrDefault(x => x.Key != "boost" && x.Key != "_name");
            if (fieldProp.Key == null) throw Parsing($"[{name}] query has no field");
            // Whether a field is matched exactly or by tokens depends only on the .keyword suffix,
            // never on the stored mapping. In Elasticsearch a field mapped as keyword is matched
            // exactly under any name, and a text field is matched against its analyzed tokens.
            bool keyword = fieldProp.Key.EndsWith(".keyword");
            var values = Values(c, StripKeyword(fieldProp.Key)).Where(v => v is JsonValue).ToList();
            var p = fieldProp.Value;
            var po = p as JsonObject;
            switch (name)
            {
                case "term":
                    return values.Any(v => TermEq(v, po != null ? po["value"] : p, keyword));
                case "terms":
                    var terms = p as JsonArray ?? throw Parsing("[terms] lookup is not supported");
                    return values.Any(v => terms.Any(t => TermEq(v, t, keyword)));
                case "match":
                case "match_phrase":
                case "match_phrase_prefix":
                    bool all = po?["operator"]?.GetValue<string>()?.ToLowerInvariant() == "and";
                    return values.Any(v => MatchText(name, v, po != null ? po["query"] : p, all));
                case "range":
                    return values.Any(v => (po ?? throw Parsing("[range] query malformed")).All(b => b.Key switch
                    {
                        "gt" => Compare(v, b.Value) > 0,
                        "gte" => Compare(v, b.Value) >= 0,
                        "lt" => Compare(v, b.Value) < 0,
                        "lte" => Compare(v, b.Value) <= 0,
                        "format" or "time_zone" or "boost" or "relation" => true,
                        _ => throw Parsing($"[range] query does not support [{b.Key}]")
                    }));
                default:
                    // prefix and wildcard: against the whole value, or any token of it unless the field is .keyword.
                    string pattern = Str(po != null ? po["value"] ?? po[name] : p);
                    var options = Kind(po?["case_insensitive"]) == JsonValueKind.True ? RegexOptions.IgnoreCase : RegexOptions.None;
                    var rx = name == "prefix" ? new Regex("^" + Regex.Escape(pattern), options) : Glob(pattern, options);
                    return values.Any(v => rx.IsMatch(Str(v)) || (!keyword && Tokens(Str(v)).Any(rx.IsMatch)));
            }
        }

        private bool Bool(JsonObject b, Ctx c)
        {
            foreach (var p in b.Where(p => p.Key is not ("must" or "filter" or "should" or "must_not" or "minimum_should_match" or "boost" or "_name")))
            {
                throw Parsing($"[bool] query does not support [{p.Key}]");
            }
            var must = List(b["must"]).Concat(List(b["filter"])).ToList();
            if (!must.All(q => Eval(q, c)) || List(b["must_not"]).Any(q => Eval(q, c))) return false;
            var should = List(b["should"]).ToList();
            if (should.Count == 0) return true;
            // Without must/filter at least one should clause has to match; minimum_should_match is capped at their count.
            int floor = must.Count > 0 ? 0 : 1, min = floor;
            if (b["minimum_should_match"] is JsonNode spec)
            {
                string text = Str(spec).Trim();
                int v = int.Parse(text.TrimEnd('%'), CultureInfo.InvariantCulture);
                v = text.EndsWith('%') ? v * should.Count / 100 : v;
                min = Math.Max(floor, Math.Min(v < 0 ? should.Count + v : v, should.Count));
            }
            return min == 0 || should.Count(q => Eval(q, c)) >= min;
        }

        // term on a text value also matches one of its lower-cased tokens, as the standard analyzer would index it.
        private static bool TermEq(JsonNode v, JsonNode t, bool keyword) =>
            Eq(v, t) || (!keyword && Kind(v) == JsonValueKind.String && Kind(t) == JsonValueKind.String && Tokens(Str(v)).Contains(Str(t)));

        private static bool MatchText(string kind, JsonNode v, JsonNode q, bool all)
        {
            if (Kind(v) != JsonValueKind.String || Kind(q) != JsonValueKind.String) return Eq(v, q);
            var vt = Tokens(Str(v));
            var qt = Tokens(Str(q));
            if (qt.Count == 0) return false;
            if (kind == "match") return Eq(v, q) || (all ? qt.All(vt.Contains) : qt.Any(vt.Contains));
            for (int i = 0; i + qt.Count <= vt.Count; i++)
            {
                int k = 0;
                while (k < qt.Count && (vt[i + k] == qt[k] || (kind == "match_phrase_prefix" && k == qt.Count - 1 && vt[i + k].StartsWith(qt[k], StringComparison.Ordinal))))
                {
                    k++;
                }
                if (k == qt.Count) return true;
            }
            return false;
        }

        private static List<string> Tokens(string s) =>
            Regex.Split(s.ToLowerInvariant(), @"[^\p{L}\p{N}]+").Where(t => t.Length > 0).ToList();

        private static Regex Glob(string pattern, RegexOptions options = RegexOptions.None) =>
            new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$", options | RegexOptions.Singleline);

        private static JsonValueKind Kind(JsonNode n) => n is JsonValue ? n.GetValueKind() : JsonValueKind.Undefined;

        private static bool IsBool(JsonNode n) => Kind(n) is JsonValueKind.True or JsonValueKind.False;

        private static string Str(JsonNode n) => n == null ? "" : Kind(n) == JsonValueKind.String ? n.GetValue<string>() : n.ToJsonString();

        private static double? Num(JsonNode n) =>
            Kind(n) is JsonValueKind.Number or JsonValueKind.String && double.TryParse(Str(n), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : null;

        // ISO dates as NEST writes them; a missing offset means UTC, as in Elasticsearch.
        private static DateTimeOffset? Date(JsonNode n) =>
            Kind(n) == JsonValueKind.String && Regex.IsMatch(Str(n), @"^\d{4}-\d{2}-\d{2}")
            && DateTimeOffset.TryParse(Str(n), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d) ? d : null;

        private static bool Eq(JsonNode a, JsonNode b)
        {
            if (Kind(a) == JsonValueKind.Undefined || Kind(b) == JsonValueKind.Undefined) return false;
            if (Kind(a) == JsonValueKind.Number || Kind(b) == JsonValueKind.Number) return Num(a) is double x && Num(b) is double y && x == y;
            if (IsBool(a) || IsBool(b)) return Str(a).ToLowerInvariant() == Str(b).ToLowerInvariant();
            return Str(a) == Str(b) || (Date(a) is DateTimeOffset d && Date(b) is DateTimeOffset e && d == e);
        }

        // Numbers numerically, ISO dates by instant, anything else by kind and then ordinal text.
        private static int Compare(JsonNode a, JsonNode b)
        {
            if ((Kind(a) == JsonValueKind.Number || Kind(b) == JsonValueKind.Number) && Num(a) is double x && Num(b) is double y) return x.CompareTo(y);
            if (Date(a) is DateTimeOffset d && Date(b) is DateTimeOffset e) return d.CompareTo(e);
            int kinds = (IsBool(a) ? 0 : (int)Kind(a)).CompareTo(IsBool(b) ? 0 : (int)Kind(b));
            return kinds != 0 ? kinds : string.CompareOrdinal(Str(a), Str(b));
        }

        // ---- aggregations: those EsQueryBuilderBase uses (nested, terms, min, max, sum, avg) ----

        private JsonObject Aggs(JsonObject defs, List<Ctx> set, bool typed)
        {
            var r = new JsonObject();
            foreach (var (name, defNode) in defs)
            {
                var def = defNode as JsonObject ?? throw Parsing($"aggregation [{name}] is malformed");
                string kind = def.Select(p => p.Key).FirstOrDefault(k => k is not ("aggs" or "aggregations" or "meta")) ?? "";
                var a = def[kind] as JsonObject ?? new JsonObject();
                var sub = (def["aggs"] ?? def["aggregations"]) as JsonObject;
                string field = a["field"] == null ? null : StripKeyword(Str(a["field"])), type = kind;
                var result = new JsonObject();
                switch (kind)
                {
                    case "nested":
                        string path = Str(a["path"]);
                        var elements = set.SelectMany(c => Values(c, path).OfType<JsonObject>().Select(e => new Ctx(c.Id, e, path, c))).ToList();
                        result["doc_count"] = elements.Count;
                        AddSub(result, sub, elements, typed);
                        break;
                    case "terms":
                        var groups = new Dictionary<string, (JsonNode Key, List<Ctx> Set)>();
                        foreach (var c in set)
                        {
                            foreach (var v in Values(c, field).Where(v => v is JsonValue).DistinctBy(Str))
                            {
                                if (!groups.TryGetValue(Str(v), out var g)) groups[Str(v)] = g = (v, new List<Ctx>());
                                g.Set.Add(c);
                            }
                        }
                        var ordered = groups.Values.OrderByDescending(g => g.Set.Count).ThenBy(g => g.Key, Comparer<JsonNode>.Create(Compare)).ToList();
                        int size = Int(a["size"], 10);
                        var buckets = new JsonArray();
                        foreach (var g in ordered.Take(size))
                        {
                            var bucket = new JsonObject { ["key"] = g.Key.DeepClone(), ["doc_count"] = g.Set.Count };
                            AddSub(bucket, sub, g.Set, typed);
                            buckets.Add(bucket);
                        }
                        bool numeric = groups.Count > 0 && groups.Values.All(g => Kind(g.Key) == JsonValueKind.Number);
                        type = !numeric ? "sterms" : groups.Values.All(g => Num(g.Key) % 1 == 0) ? "lterms" : "dterms";
                        result["doc_count_error_upper_bound"] = 0;
                        result["sum_other_doc_count"] = ordered.Skip(size).Sum(g => g.Set.Count);
                        result["buckets"] = buckets;
                        break;
                    case "min" or "max" or "sum" or "avg":
                        var nums = set.SelectMany(c => Values(c, field)).Where(v => v is JsonValue)
                            .Select(v => Num(v) ?? Date(v)?.ToUnixTimeMilliseconds()).OfType<double>().ToList();
                        result["value"] = kind switch
                        {
                            "sum" => (double?)nums.Sum(),
                            _ when nums.Count == 0 => (double?)null,
                            "min" => nums.Min(),
                            "max" => nums.Max(),
                            _ => nums.Average()
                        };
                        break;
                    default:
                        throw Parsing($"Elasticsearch stand-in does not support aggregation [{kind}]");
                }
                r[typed ? type + "#" + name : name] = result;
            }
            return r;
        }

        private void AddSub(JsonObject target, JsonObject sub, List<Ctx> set, bool typed)
        {
            if (sub == null) return;
            foreach (var p in Aggs(sub, set, typed).ToList()) target[p.Key] = p.Value?.DeepClone();
        }
    }
}
