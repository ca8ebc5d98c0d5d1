// Stand-in for a MongoDB server: aggregation stages, projections and sorting.
using MongoDB.Bson;

namespace MongoServer;

internal static class Pipeline
{
    public static List<BsonDocument> Run(IEnumerable<BsonDocument> input, BsonArray stages, Dictionary<string, BsonValue>? vars = null)
    {
        var docs = input.ToList();
        foreach (var stageValue in stages)
        {
            var stage = stageValue.AsBsonDocument.GetElement(0);
            var arg = stage.Value;
            // Only these seven stages are recognized, and only the first field of each stage
            // document is read. MongoDB supports many more stages and rejects a stage document
            // with more than one field. A negative $skip or a zero or negative $limit is accepted
            // here, though MongoDB rejects them.
            docs = stage.Name switch
            {
                "$match" => docs.Where(d => Query.Matches(d, arg.AsBsonDocument, vars)).ToList(),
                "$project" => docs.Select(d => Project(d, arg.AsBsonDocument, vars)).ToList(),
                "$group" => Group(docs, arg.AsBsonDocument, vars),
                "$sort" => Sort(docs, arg.AsBsonDocument),
                "$skip" => docs.Skip(arg.ToInt32()).ToList(),
                "$limit" => docs.Take(arg.ToInt32()).ToList(),
                "$unwind" => Unwind(docs, arg),
                _ => throw new MongoError(40324, "Location40324", $"Unrecognized pipeline stage name: '{stage.Name}'"),
            };
        }
        return docs;
    }

    private static List<BsonDocument> Unwind(List<BsonDocument> docs, BsonValue arg)
    {
        string path = (arg is BsonDocument d ? d["path"].AsString : arg.AsString)[1..];
        bool preserve = arg is BsonDocument p && p.GetValue("preserveNullAndEmptyArrays", false).ToBoolean();
        string? indexField = arg is BsonDocument i && i.TryGetValue("includeArrayIndex", out var f) ? f.AsString : null;
        var result = new List<BsonDocument>();
        foreach (var doc in docs)
        {
            var v = Values.Get(doc, path);
            if (v is BsonArray a && a.Count > 0)
            {
                for (int n = 0; n < a.Count; n++)
                {
                    var copy = doc.DeepClone().AsBsonDocument;
                    Values.Set(copy, path, a[n]);
                    if (indexField is not null) copy[indexField] = (long)n;
                    result.Add(copy);
                }
            }
            else if (v is not null && v is not BsonArray && !v.IsBsonNull) result.Add(doc);
            else if (preserve)
            {
                var copy = doc.DeepClone().AsBsonDocument;
                if (v is BsonArray) Values.Remove(copy, path);
                if (indexField is not null) copy[indexField] = BsonNull.Value;
                result.Add(copy);
            }
        }
        return result;
    }

    /// <summary>$project / find projection: inclusion (1, true or expressions) or exclusion (0, false) of dotted paths.</summary>
    public static BsonDocument Project(BsonDocument doc, BsonDocument spec, Dictionary<string, BsonValue>? vars = null)
    {
        bool IsFlag(BsonValue v) => v.IsBoolean || v.IsNumeric;
        // A spec that mixes included and excluded fields other than _id is treated as an inclusion
        // and the exclusions are skipped, whereas MongoDB rejects such a spec.
        bool inclusion = spec.Any(e => e.Name != "_id" && (!IsFlag(e.Value) || Values.IsTrue(e.Value)));
        bool excludeId = spec.TryGetValue("_id", out var idSpec) && IsFlag(idSpec) && !Values.IsTrue(idSpec);
        if (!inclusion)
        {
            var result = doc.DeepClone().AsBsonDocument;
            foreach (var e in spec) Values.Remove(result, e.Name);
            return result;
        }
        var r = new BsonDocument();
        var ctx = new Expr.Ctx(doc, vars);
        if (!excludeId && !spec.Contains("_id") && doc.TryGetValue("_id", out var id)) r["_id"] = id;
        foreach (var e in spec)
        {
            if (IsFlag(e.Value))
            {
                if (!Values.IsTrue(e.Value)) continue;
                if (Include(doc, e.Name.Split('.'), 0) is BsonDocument v) DeepMerge(r, v);
            }
            else if (Expr.Eval(e.Value, ctx) is { } v) Values.Set(r, e.Name, v);
        }
        return r;
    }

    // Copies the part of a value selected by a path; arrays keep the selected part of each sub-document.
    private static BsonValue? Include(BsonValue v, string[] parts, int i)
    {
        if (i == parts.Length) return v;
        if (v is BsonDocument d)
            return d.TryGetValue(parts[i], out var x) && Include(x, parts, i + 1) is { } inner ? new BsonDocument(parts[i], inner) : null;
        if (v is BsonArray a)
            return new BsonArray(a.Where(e => e is BsonDocument or BsonArray).Select(e => Include(e, parts, i)).Where(e => e is not null));
        return null;
    }

    private static void DeepMerge(BsonDocument target, BsonDocument source)
    {
        foreach (var e in source)
            if (target.TryGetValue(e.Name, out var t) && t is BsonDocument td && e.Value is BsonDocument sd) DeepMerge(td, sd);
            else target[e.Name] = e.Value;
    }

    private static List<BsonDocument> Group(List<BsonDocument> docs, BsonDocument spec, Dictionary<string, BsonValue>? vars)
    {
        var groups = new Dictionary<string, (BsonValue Id, List<BsonDocument> Docs)>();
        var order = new List<string>();
        foreach (var doc in docs)
        {
            var id = Expr.Eval(spec["_id"], new Expr.Ctx(doc, vars)) ?? BsonNull.Value;
            string key = Values.Key(id);
            if (!groups.TryGetValue(key, out var g)) { groups[key] = g = (id, []); order.Add(key); }
            g.Docs.Add(doc);
        }
        var result = new List<BsonDocument>();
        foreach (var key in order)
        {
            var (id, members) = groups[key];
            var r = new BsonDocument("_id", id);
            foreach (var acc in spec.Where(e => e.Name != "_id"))
            {
                var a = acc.Value.AsBsonDocument.GetElement(0);
                r[acc.Name] = a.Name switch
                {
                    "$sum" => Expr.Sum(members.Select(d => Expr.Eval(a.Value, new Expr.Ctx(d, vars)))),
                    "$count" => members.Count,
                    _ => throw new MongoError(15952, "Location15952", $"unknown group operator '{a.Name}'"),
                };
            }
            result.Add(r);
        }
        return result;
    }

    public static List<BsonDocument> Sort(List<BsonDocument> docs, BsonDocument spec)
    {
        if (spec.ElementCount == 0) return docs;
        // A direction of 0 makes that key compare equal, and any non-numeric value, such as a
        // $meta sort, sorts ascending. MongoDB accepts only 1, -1 or $meta.
        var keys = spec.Select(e => (Parts: e.Name.Split('.'), Dir: e.Value.IsNumeric ? Math.Sign(e.Value.ToDouble()) : 1)).ToList();
        // Sort key of a path: with array values, the smallest element ascending and the largest descending; [] sorts before null.
        BsonValue? SortKey(BsonDocument d, string[] parts, int dir)
        {
            var vals = Values.Resolve(d, parts).SelectMany(v => v is BsonArray a ? (a.Count > 0 ? a.Cast<BsonValue?>() : [BsonMinKey.Value]) : [v]).ToList();
            BsonValue? best = vals[0];
            foreach (var v in vals.Skip(1))
                if (dir > 0 ? Values.Compare(v, best) < 0 : Values.Compare(v, best) > 0) best = v;
            return best;
        }
        int Comparison(BsonDocument x, BsonDocument y)
        {
            foreach (var (parts, dir) in keys)
            {
                int c = Values.Compare(SortKey(x, parts, dir), SortKey(y, parts, dir));
                if (c != 0) return c * dir;
            }
            return 0;
        }
        return docs.Order(Comparer<BsonDocument>.Create(Comparison)).ToList();
    }
}
