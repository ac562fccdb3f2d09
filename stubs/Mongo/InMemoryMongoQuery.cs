// Stand-in for a MongoDB server's query engine: evaluates the rendered BSON of filters, updates, sorts and
// projections against documents held in memory, for InMemoryMongoCollection, which the tests use in place
// of the real database. Operators it does not know throw NotSupportedException naming them.
using System;
using System.Collections.Generic;
using System.Linq;
using MongoDB.Bson;
using MongoDB.Driver;

namespace Stubs.Mongo
{
    /// <summary>
    /// Evaluates MongoDB filters, updates, sorts, projections and the $unwind, $addFields and
    /// $group stages against BsonDocuments held in memory. Filters and sort keys resolve dotted
    /// paths with Resolve, which walks into each sub-document of an array, and every ordering or
    /// equality test goes through Compare, which ranks BSON types before comparing values. Updates,
    /// $unwind and $addFields write through Set, which creates missing sub-documents and pads
    /// arrays with nulls. Writes the server would refuse throw InMemoryWriteFailure with the
    /// server's error code.
    /// </summary>
    internal static class InMemoryMongoQuery
    {
        // ---- comparison (MongoDB's order of types, numbers across Int32/Int64/Double/Decimal128) ----

        private static int Rank(BsonValue v)
        {
            if (v == null)
            {
                return 1;
            }
            switch (v.BsonType)
            {
                case BsonType.MinKey: return 0;
                case BsonType.Null: case BsonType.Undefined: return 1;
                case BsonType.Int32: case BsonType.Int64: case BsonType.Double: case BsonType.Decimal128: return 2;
                case BsonType.String: case BsonType.Symbol: return 3;
                case BsonType.Document: return 4;
                case BsonType.Array: return 5;
                case BsonType.Binary: return 6;
                case BsonType.ObjectId: return 7;
                case BsonType.Boolean: return 8;
                case BsonType.DateTime: return 9;
                case BsonType.Timestamp: return 10;
                case BsonType.RegularExpression: return 11;
                case BsonType.MaxKey: return 13;
                default: return 12;
            }
        }

        public static int Compare(BsonValue a, BsonValue b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb)
            {
                return ra.CompareTo(rb);
            }
            switch (ra)
            {
                case 1: return 0;
                case 2:
                    if ((a.IsInt32 || a.IsInt64) && (b.IsInt32 || b.IsInt64))
                    {
                        return a.ToInt64().CompareTo(b.ToInt64());
                    }
                    if (a.IsDecimal128 || b.IsDecimal128)
                    {
                        return a.ToDecimal128().CompareTo(b.ToDecimal128());
                    }
                    return a.ToDouble().CompareTo(b.ToDouble());
                // Strings are compared by UTF-16 code unit with no collation. The server compares
                // UTF-8 bytes, which follow code point order, so the two orders differ only when a
                // character above U+FFFF meets one from U+E000 to U+FFFF.
                case 3: return string.CompareOrdinal(a.IsString ? a.AsString : a.ToString(), b.IsString ? b.AsString : b.ToString());
                // Each document is flattened to name, value, name, value, so a field's name is
                // compared before its value's type. The server compares each field's type first,
                // then its name, then its value, so documents whose fields hold values of
                // different types can order differently here.
                case 4: return CompareSequences(a.AsBsonDocument.SelectMany(e => new[] { e.Name, e.Value }).ToList(), b.AsBsonDocument.SelectMany(e => new[] { e.Name, e.Value }).ToList());
                case 5: return CompareSequences(a.AsBsonArray, b.AsBsonArray);
                case 6:
                    {
                        BsonBinaryData x = a.AsBsonBinaryData, y = b.AsBsonBinaryData;
                        int c = x.Bytes.Length != y.Bytes.Length ? x.Bytes.Length.CompareTo(y.Bytes.Length) : x.SubType.CompareTo(y.SubType);
                        return c != 0 ? c : ((ReadOnlySpan<byte>)x.Bytes).SequenceCompareTo(y.Bytes);
                    }
                case 7: return a.AsObjectId.CompareTo(b.AsObjectId);
                case 8: return a.AsBoolean.CompareTo(b.AsBoolean);
                case 9: return a.AsBsonDateTime.MillisecondsSinceEpoch.CompareTo(b.AsBsonDateTime.MillisecondsSinceEpoch);
                case 10: return a.AsBsonTimestamp.Value.CompareTo(b.AsBsonTimestamp.Value);
                default: return string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        private static int CompareSequences(IList<BsonValue> x, IList<BsonValue> y)
        {
            for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
            {
                int c = Compare(x[i], y[i]);
                if (c != 0)
                {
                    return c;
                }
            }
            return x.Count.CompareTo(y.Count);
        }

        public static NotSupportedException Unsupported(string what) => new NotSupportedException($"In-memory MongoDB does not support {what}.");

        // ---- paths ----

        // The values a dotted path reaches; a path through an array goes into each sub-document, and a
        // branch where the path ends early adds null (missing).
        private static void Resolve(BsonValue cur, string[] parts, int i, List<BsonValue> found)
        {
            if (i == parts.Length)
            {
                found.Add(cur);
            }
            else if (cur is BsonDocument doc)
            {
                Resolve(doc.GetValue(parts[i], null), parts, i + 1, found);
            }
            else if (cur is BsonArray array && int.TryParse(parts[i], out int index))
            {
                Resolve(index < array.Count ? array[index] : null, parts, i + 1, found);
            }
            else if (cur is BsonArray elements)
            {
                foreach (var element in elements.OfType<BsonDocument>())
                {
                    Resolve(element, parts, i, found);
                }
            }
            else
            {
                found.Add(null);
            }
        }

        private static List<BsonValue> Leaves(BsonDocument doc, string path)
        {
            var found = new List<BsonValue>();
            Resolve(doc, path.Split('.'), 0, found);
            return found;
        }

        // The leaves plus the elements of the leaves that are arrays, as MongoDB matches them.
        private static IEnumerable<BsonValue> Candidates(List<BsonValue> leaves) => leaves.SelectMany(l => l is BsonArray a ? a.Prepend(l) : new[] { l });

        // The single value at a path, indexing arrays only by number (as updates do); null when missing.
        public static BsonValue Get(BsonValue cur, string path)
        {
            foreach (var part in path.Split('.'))
            {
                cur = cur is BsonDocument d ? d.GetValue(part, null)
                    : cur is BsonArray a && int.TryParse(part, out int i) && i < a.Count ? a[i] : null;
            }
            return cur;
        }

        public static void Set(BsonDocument doc, string path, BsonValue value)
        {
            var parts = path.Split('.');
            BsonValue cur = doc;
            for (int i = 0; i < parts.Length; i++)
            {
                bool last = i == parts.Length - 1;
                if (cur is BsonArray array && int.TryParse(parts[i], out int index))
                {
                    while (array.Count <= index)
                    {
                        array.Add(BsonNull.Value);
                    }
                    if (last || !(array[index] is BsonDocument || array[index] is BsonArray))
                    {
                        array[index] = last ? value : new BsonDocument();
                    }
                    cur = array[index];
                }
                else if (cur is BsonDocument d)
                {
                    var next = d.GetValue(parts[i], null);
                    if (last || !(next is BsonDocument || next is BsonArray))
                    {
                        d[parts[i]] = next = last ? value : new BsonDocument();
                    }
                    cur = next;
                }
                else
                {
                    throw new InMemoryWriteFailure(28, $"Cannot create field '{parts[i]}' in path '{path}'");
                }
            }
        }

        public static void Unset(BsonDocument doc, string path)
        {
            int dot = path.LastIndexOf('.');
            var parent = dot < 0 ? doc : Get(doc, path.Substring(0, dot));
            var name = path.Substring(dot + 1);
            if (parent is BsonDocument d)
            {
                d.Remove(name);
            }
            else if (parent is BsonArray a && int.TryParse(name, out int i) && i < a.Count)
            {
                a[i] = BsonNull.Value;
            }
        }

        // ---- filters ----

        public static bool Matches(BsonDocument doc, BsonDocument filter) => filter.All(e => e.Name switch
        {
            "$and" => e.Value.AsBsonArray.All(f => Matches(doc, f.AsBsonDocument)),
            "$or" => e.Value.AsBsonArray.Any(f => Matches(doc, f.AsBsonDocument)),
            _ when e.Name.StartsWith('$') => throw Unsupported("the filter operator " + e.Name),
            _ when IsOperatorDocument(e.Value) => MatchOperators(Leaves(doc, e.Name), e.Value.AsBsonDocument),
            _ => AnyEquals(Leaves(doc, e.Name), e.Value),
        });

        private static bool IsOperatorDocument(BsonValue v)
        {
            return v is BsonDocument d && d.ElementCount > 0 && d.GetElement(0).Name.StartsWith('$');
        }

        private static bool AnyEquals(List<BsonValue> leaves, BsonValue value)
        {
            if (value.IsBsonNull)
            {
                return Candidates(leaves).Any(c => c == null || c.IsBsonNull);
            }
            if (value is BsonRegularExpression regex)
            {
                var rx = regex.ToRegex();
                return Candidates(leaves).Any(c => c != null && (c.IsString ? rx.IsMatch(c.AsString) : Compare(c, value) == 0));
            }
            return Candidates(leaves).Any(c => c != null && Compare(c, value) == 0);
        }

        private static bool MatchOperators(List<BsonValue> leaves, BsonDocument ops) => ops.All(op => op.Name switch
        {
            "$eq" => AnyEquals(leaves, op.Value),
            "$ne" => !AnyEquals(leaves, op.Value),
            "$gt" => AnyCompares(leaves, op.Value, c => c > 0),
            "$gte" => AnyCompares(leaves, op.Value, c => c >= 0),
            "$lt" => AnyCompares(leaves, op.Value, c => c < 0),
            "$lte" => AnyCompares(leaves, op.Value, c => c <= 0),
            "$in" => op.Value.AsBsonArray.Any(v => AnyEquals(leaves, v)),
            "$nin" => !op.Value.AsBsonArray.Any(v => AnyEquals(leaves, v)),
            "$exists" => leaves.Any(l => l != null) == op.Value.ToBoolean(),
            "$options" => true,
            "$regex" => AnyEquals(leaves, op.Value as BsonRegularExpression ?? new BsonRegularExpression(op.Value.AsString, ops.GetValue("$options", "").AsString)),
            "$not" => !(IsOperatorDocument(op.Value) ? MatchOperators(leaves, op.Value.AsBsonDocument) : AnyEquals(leaves, op.Value)),
            "$elemMatch" => leaves.Any(l => l is BsonArray a && a.Any(element => ElementMatches(element, op.Value.AsBsonDocument))),
            "$type" => Candidates(leaves).Any(c => c != null && (int)c.BsonType == op.Value.ToInt32()),
            _ => throw Unsupported("the filter operator " + op.Name),
        });

        private static bool AnyCompares(List<BsonValue> leaves, BsonValue value, Func<int, bool> test)
        {
            return Candidates(leaves).Any(c => c != null && Rank(c) == Rank(value) && test(Compare(c, value)));
        }

        // $elemMatch conditions: operators apply to the element itself, field names to its fields.
        public static bool ElementMatches(BsonValue element, BsonDocument condition)
        {
            bool onValue = condition.ElementCount > 0 && condition.Names.All(n => n.StartsWith('$') && n != "$and" && n != "$or");
            return onValue ? MatchOperators(new List<BsonValue> { element }, condition) : element is BsonDocument d && Matches(d, condition);
        }

        // ---- sorting ----

        public static IComparer<BsonDocument> SortComparer(BsonDocument sort)
        {
            return Comparer<BsonDocument>.Create((x, y) =>
            {
                foreach (var key in sort)
                {
                    if (!key.Value.IsNumeric)
                    {
                        throw Unsupported($"the sort {key.Value} on {key.Name}");
                    }
                    bool ascending = key.Value.ToDouble() >= 0;
                    int c = Compare(SortKey(x, key.Name, ascending), SortKey(y, key.Name, ascending));
                    if (c != 0)
                    {
                        return ascending ? c : -c;
                    }
                }
                return 0;
            });
        }

        // An array sorts by its smallest element ascending and by its largest descending; an empty one first.
        private static BsonValue SortKey(BsonDocument doc, string path, bool ascending)
        {
            var values = Candidates(Leaves(doc, path)).Where(v => !(v is BsonArray a && a.Count > 0))
                .Select(v => v is BsonArray ? BsonMinKey.Value : v).ToList();
            values.Sort(Compare);
            return values.Count == 0 ? BsonNull.Value : ascending ? values[0] : values[values.Count - 1];
        }

        // ---- updates ----

        public static void ApplyUpdate(BsonDocument doc, BsonDocument update)
        {
            foreach (var op in update)
            {
                foreach (var field in op.Value.AsBsonDocument)
                {
                    var value = field.Value;
                    switch (op.Name)
                    {
                        case "$set":
                            Set(doc, field.Name, value.DeepClone());
                            break;
                        case "$inc":
                            var current = Get(doc, field.Name);
                            Set(doc, field.Name, current == null || current.IsBsonNull ? value : Add(current, value, field.Name));
                            break;
                        case "$push":
                            // A {$each: [...]} modifier is not recognised. The whole modifier
                            // document is pushed as one element, where the server pushes each
                            // listed value.
                            ArrayAt(doc, field.Name).Add(value.DeepClone());
                            break;
                        default:
                            throw Unsupported("the update operator " + op.Name);
                    }
                }
            }
        }

        private static BsonArray ArrayAt(BsonDocument doc, string path)
        {
            var value = Get(doc, path);
            if (value is BsonArray array)
            {
                return array;
            }
            if (value != null && !value.IsBsonNull)
            {
                throw new InMemoryWriteFailure(2, $"The field '{path}' must be an array but is of type {value.BsonType}");
            }
            array = new BsonArray();
            Set(doc, path, array);
            return array;
        }

        private static BsonValue Add(BsonValue a, BsonValue b, string path)
        {
            if (!a.IsNumeric || !b.IsNumeric)
            {
                throw new InMemoryWriteFailure(14, $"Cannot apply $inc to the non-numeric field '{path}'");
            }
            if (a.IsDecimal128 || b.IsDecimal128)
            {
                return new BsonDecimal128(a.ToDecimal() + b.ToDecimal());
            }
            if (a.IsDouble || b.IsDouble)
            {
                return new BsonDouble(a.ToDouble() + b.ToDouble());
            }
            long sum = a.ToInt64() + b.ToInt64();
            return a.IsInt64 || b.IsInt64 || sum > int.MaxValue || sum < int.MinValue ? new BsonInt64(sum) : new BsonInt32((int)sum);
        }

        // ---- projections (find projections and the $project stage) ----

        public static BsonDocument Project(BsonDocument doc, BsonDocument projection)
        {
            if (projection == null || projection.ElementCount == 0)
            {
                return doc;
            }
            if (projection.All(e => IsFlag(e.Value, false) || (e.Name == "_id" && projection.ElementCount > 1)))
            {
                var kept = (BsonDocument)doc.DeepClone();
                projection.Where(e => IsFlag(e.Value, false)).ToList().ForEach(e => Unset(kept, e.Name));
                return kept;
            }
            var result = new BsonDocument();
            if (!projection.Contains("_id") && doc.Contains("_id"))
            {
                result["_id"] = doc["_id"];
            }
            foreach (var e in projection)
            {
                if (IsFlag(e.Value, true))
                {
                    Include(doc, result, e.Name.Split('.'), 0);
                }
                else if (!IsFlag(e.Value, false))
                {
                    var value = Evaluate(e.Value, doc);
                    if (value != null)
                    {
                        Set(result, e.Name, value);
                    }
                }
            }
            // Included fields keep the document's order, as on the server.
            return new BsonDocument(result.OrderBy(e => doc.IndexOfName(e.Name) is int i && i >= 0 ? i : int.MaxValue));
        }

        private static bool IsFlag(BsonValue v, bool include)
        {
            return (v.IsNumeric && (v.ToDouble() != 0) == include) || (v.IsBoolean && v.AsBoolean == include);
        }

        private static void Include(BsonDocument source, BsonDocument target, string[] parts, int i)
        {
            if (!source.TryGetValue(parts[i], out var value))
            {
                return;
            }
            if (i == parts.Length - 1)
            {
                target[parts[i]] = value.DeepClone();
            }
            else if (value is BsonDocument sub)
            {
                var into = target.GetValue(parts[i], null) as BsonDocument ?? new BsonDocument();
                target[parts[i]] = into;
                Include(sub, into, parts, i + 1);
            }
            else if (value is BsonArray array)
            {
                var elements = array.OfType<BsonDocument>().ToList();
                var into = target.GetValue(parts[i], null) as BsonArray ?? new BsonArray(elements.Select(_ => new BsonDocument()));
                target[parts[i]] = into;
                for (int k = 0; k < elements.Count; k++)
                {
                    Include(elements[k], into[k].AsBsonDocument, parts, i + 1);
                }
            }
        }

        // Aggregation expressions: field paths ("$a.b", "$$ROOT"), the operators of Operator, nested documents
        // and arrays, and constants. Returns null for a missing field.
        public static BsonValue Evaluate(BsonValue expression, BsonDocument root)
        {
            if (expression is BsonString s && s.Value.StartsWith('$'))
            {
                if (s.Value == "$$ROOT" || s.Value.StartsWith("$$ROOT."))
                {
                    return s.Value.Length == 6 ? root.DeepClone() : PathValue(root, s.Value.Substring(7).Split('.'), 0);
                }
                if (s.Value.StartsWith("$$"))
                {
                    throw Unsupported("the variable " + s.Value);
                }
                return PathValue(root, s.Value.Substring(1).Split('.'), 0);
            }
            if (IsOperatorDocument(expression))
            {
                var op = expression.AsBsonDocument.GetElement(0);
                return Operator(op.Name, op.Value, root);
            }
            if (expression is BsonDocument fields)
            {
                var result = new BsonDocument();
                foreach (var f in fields)
                {
                    var value = Evaluate(f.Value, root);
                    if (value != null)
                    {
                        result[f.Name] = value;
                    }
                }
                return result;
            }
            if (expression is BsonArray items)
            {
                return new BsonArray(items.Select(x => Evaluate(x, root) ?? BsonNull.Value));
            }
            return expression;
        }

        private static BsonValue PathValue(BsonValue cur, string[] parts, int i)
        {
            if (i == parts.Length)
            {
                return cur.DeepClone();
            }
            if (cur is BsonDocument d)
            {
                return d.TryGetValue(parts[i], out var next) ? PathValue(next, parts, i + 1) : null;
            }
            if (cur is BsonArray a)
            {
                return new BsonArray(a.Select(x => PathValue(x, parts, i)).Where(x => x != null));
            }
            return null;
        }

        // The expression operators: $eq, $ifNull, and $cond in its array and its if/then/else form.
        private static BsonValue Operator(string name, BsonValue args, BsonDocument root)
        {
            switch (name)
            {
                case "$eq":
                    return Compare(Evaluate(args[0], root), Evaluate(args[1], root)) == 0;
                case "$ifNull":
                    var values = args.AsBsonArray;
                    return values.Take(values.Count - 1).Select(x => Evaluate(x, root)).FirstOrDefault(v => v != null && !v.IsBsonNull && !v.IsBsonUndefined)
                        ?? Evaluate(values[values.Count - 1], root);
                case "$cond":
                    var (test, then, otherwise) = args is BsonArray a ? (a[0], a[1], a[2]) : (args["if"], args["then"], args["else"]);
                    return Evaluate(IsTrue(Evaluate(test, root)) ? then : otherwise, root);
                default:
                    throw Unsupported("the expression operator " + name);
            }
        }

        // False are null, missing, undefined, false and zero; every other value is true.
        private static bool IsTrue(BsonValue v)
        {
            return v != null && !v.IsBsonNull && !v.IsBsonUndefined && (v.IsBoolean ? v.AsBoolean : !v.IsNumeric || v.ToDouble() != 0);
        }

        // ---- aggregation stages ($unwind, $addFields, $group; the others reuse the filters, sorts and projections) ----

        // $unwind of a field path: a copy of the document for each element of the array there; a missing, null
        // or empty array drops the document, any other value keeps it as it is.
        public static IEnumerable<BsonDocument> Unwind(BsonDocument doc, BsonValue spec)
        {
            if (!(spec is BsonString s && s.Value.StartsWith('$')))
            {
                throw Unsupported("the $unwind " + spec);
            }
            var path = s.Value.Substring(1);
            var value = Get(doc, path);
            if (!(value is BsonArray array))
            {
                return value == null || value.IsBsonNull ? Enumerable.Empty<BsonDocument>() : new[] { doc };
            }
            return array.Select(element =>
            {
                var copy = (BsonDocument)doc.DeepClone();
                Set(copy, path, element.DeepClone());
                return copy;
            });
        }

        // $addFields: every expression sees the incoming document; a missing result adds nothing.
        public static BsonDocument AddFields(BsonDocument doc, BsonDocument fields)
        {
            var result = (BsonDocument)doc.DeepClone();
            foreach (var f in fields)
            {
                var value = Evaluate(f.Value, doc);
                if (value != null)
                {
                    Set(result, f.Name, value);
                }
            }
            return result;
        }

        // $group: one document per distinct _id value, in the order the values first come; the only
        // accumulator is $first.
        public static List<BsonDocument> Group(List<BsonDocument> docs, BsonDocument spec)
        {
            var groups = new List<(BsonValue Key, BsonDocument First)>();
            foreach (var doc in docs)
            {
                var key = Evaluate(spec["_id"], doc) ?? BsonNull.Value;
                if (!groups.Any(g => Compare(g.Key, key) == 0))
                {
                    groups.Add((key, doc));
                }
            }
            return groups.Select(g => new BsonDocument(spec.Select(f => new BsonElement(f.Name, f.Name == "_id" ? g.Key : First(f.Value, g.First))))).ToList();
        }

        private static BsonValue First(BsonValue accumulator, BsonDocument first)
        {
            var op = accumulator.AsBsonDocument.GetElement(0);
            if (op.Name != "$first")
            {
                throw Unsupported("the accumulator " + op.Name);
            }
            return Evaluate(op.Value, first) ?? BsonNull.Value;
        }
    }

    // A write the server would refuse, with its error code; bulk writes report it as a write error.
    internal sealed class InMemoryWriteFailure : MongoException
    {
        public InMemoryWriteFailure(int code, string message) : base(message) => Code = code;

        public int Code { get; }
    }
}
