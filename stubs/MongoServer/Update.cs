// Stand-in for a MongoDB server: update documents ($set, $unset, $inc, $push, $pull, $addToSet, ...), replacements and upsert seeds.
using MongoDB.Bson;

namespace MongoServer;

internal static class Update
{
    public static bool IsOperatorUpdate(BsonValue u) =>
        u is BsonDocument d && d.ElementCount > 0 && d.GetElement(0).Name.StartsWith('$');

    /// <summary>Returns the updated copy of a document for an operator document, a replacement or a pipeline.</summary>
    public static BsonDocument Apply(BsonDocument doc, BsonValue update, bool inserting)
    {
        BsonDocument result;
        if (update is BsonArray pipeline) result = Pipeline.Run([doc], pipeline)[0];
        else if (!IsOperatorUpdate(update))
        {
            result = new BsonDocument();
            if (doc.TryGetValue("_id", out var id)) result["_id"] = id;
            foreach (var e in update.AsBsonDocument) result[e.Name] = e.Value.DeepClone();
        }
        else
        {
            result = doc.DeepClone().AsBsonDocument;
            foreach (var op in update.AsBsonDocument)
                foreach (var f in op.Value.AsBsonDocument)
                    ApplyOne(result, op.Name, f.Name, f.Value, inserting);
        }
        if (doc.TryGetValue("_id", out var oldId) && (!result.TryGetValue("_id", out var newId) || !Values.Equal(oldId, newId) || oldId.BsonType != newId.BsonType))
            throw new MongoError(66, "ImmutableField", "Performing an update on the path '_id' would modify the immutable field '_id'");
        return result;
    }

    private static void ApplyOne(BsonDocument doc, string op, string path, BsonValue arg, bool inserting)
    {
        if (path.Contains('$')) throw MongoError.BadValue($"positional update paths are not supported by the stand-in: {path}");
        var current = Values.Get(doc, path);
        switch (op)
        {
            case "$set": Values.Set(doc, path, arg); break;
            case "$setOnInsert": if (inserting) Values.Set(doc, path, arg); break;
            case "$unset": Values.Remove(doc, path); break;
            case "$inc": Values.Set(doc, path, current is null ? arg : Values.Add(Number(current, path), arg)); break;
            case "$mul":
                Values.Set(doc, path, current is null ? (arg.IsDecimal128 ? new BsonDecimal128(0m) : arg.IsDouble ? 0.0 : arg.IsInt64 ? 0L : 0)
                    : current.IsDecimal128 || arg.IsDecimal128 ? new BsonDecimal128(current.ToDecimal() * arg.ToDecimal())
                    : current.IsDouble || arg.IsDouble ? current.ToDouble() * arg.ToDouble()
                    : current.IsInt32 && arg.IsInt32 && current.ToInt64() * arg.ToInt64() is >= int.MinValue and <= int.MaxValue ? (BsonValue)(current.AsInt32 * arg.AsInt32)
                    : current.ToInt64() * arg.ToInt64());
                break;
            case "$min": if (current is null || Values.Compare(arg, current) < 0) Values.Set(doc, path, arg); break;
            case "$max": if (current is null || Values.Compare(arg, current) > 0) Values.Set(doc, path, arg); break;
            case "$currentDate": Values.Set(doc, path, new BsonDateTime(DateTime.UtcNow)); break;
            case "$rename": if (current is not null) { Values.Remove(doc, path); Values.Set(doc, arg.AsString, current); } break;
            case "$push": case "$addToSet":
            {
                var arr = Array(doc, path, current);
                var items = arg is BsonDocument each && each.Contains("$each") ? each["$each"].AsBsonArray.ToList() : [arg];
                foreach (var item in items)
                    if (op == "$push" || !arr.Any(x => Values.Equal(x, item))) arr.Add(item);
                if (arg is BsonDocument mods && mods.Contains("$each"))
                {
                    if (mods.TryGetValue("$sort", out var sort))
                    {
                        var sorted = sort is BsonDocument sd
                            ? Pipeline.Sort(arr.Select(x => x.AsBsonDocument).ToList(), sd).Cast<BsonValue>().ToList()
                            : arr.Order(Comparer<BsonValue>.Create((a, b) => Values.Compare(a, b) * sort.ToInt32())).ToList();
                        arr.Clear(); arr.AddRange(sorted);
                    }
                    if (mods.TryGetValue("$slice", out var slice))
                    {
                        int n = slice.ToInt32();
                        var kept = n >= 0 ? arr.Take(n).ToList() : arr.Skip(Math.Max(0, arr.Count + n)).ToList();
                        arr.Clear(); arr.AddRange(kept);
                    }
                }
                break;
            }
            case "$pull": case "$pullAll":
            {
                if (current is not BsonArray arr) break;
                Func<BsonValue, bool> remove = op == "$pullAll" ? x => arg.AsBsonArray.Any(y => Values.Equal(x, y))
                    : arg is not BsonDocument { ElementCount: > 0 } cond ? x => Values.Equal(x, arg)
                    : cond.GetElement(0).Name.StartsWith('$') ? x => Query.Matches(new BsonDocument("v", x), new BsonDocument("v", cond))
                    : x => x is BsonDocument xd && Query.Matches(xd, cond);
                var kept = arr.Where(x => !remove(x)).ToList();
                arr.Clear(); arr.AddRange(kept);
                break;
            }
            case "$pop":
            {
                if (current is BsonArray arr && arr.Count > 0) arr.RemoveAt(arg.ToInt32() < 0 ? 0 : arr.Count - 1);
                break;
            }
            default: throw new MongoError(9, "FailedToParse", $"Unknown modifier: {op}");
        }
    }

    private static BsonValue Number(BsonValue v, string path) => v.IsNumeric ? v
        : throw new MongoError(14, "TypeMismatch", $"Cannot apply $inc to a value of non-numeric type. {{_id: ...}} has the field '{path}' of non-numeric type {v.BsonType}");

    private static BsonArray Array(BsonDocument doc, string path, BsonValue? current)
    {
        if (current is BsonArray a) return a;
        if (current is not null && !current.IsBsonNull)
            throw new MongoError(2, "BadValue", $"The field '{path}' must be an array but is of type {current.BsonType}");
        var created = new BsonArray();
        Values.Set(doc, path, created);
        return created;
    }

    /// <summary>The document an upsert starts from: the equality conditions of the filter (top level and $and).</summary>
    public static BsonDocument Seed(BsonDocument? filter)
    {
        var seed = new BsonDocument();
        void Collect(BsonDocument f)
        {
            foreach (var e in f)
            {
                if (e.Name == "$and") { foreach (var sub in e.Value.AsBsonArray) Collect(sub.AsBsonDocument); }
                else if (e.Name.StartsWith('$')) continue;
                else if (e.Value is BsonDocument d && d.ElementCount > 0 && d.GetElement(0).Name.StartsWith('$'))
                { if (d.TryGetValue("$eq", out var eq)) Values.Set(seed, e.Name, eq); }
                else if (e.Value is not BsonRegularExpression) Values.Set(seed, e.Name, e.Value);
            }
        }
        if (filter is not null) Collect(filter);
        return seed;
    }
}
