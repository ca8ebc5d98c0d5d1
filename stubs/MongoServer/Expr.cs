// Stand-in for a MongoDB server: aggregation expression evaluation (field paths, variables, operators).
using MongoDB.Bson;

namespace MongoServer;

internal static class Expr
{
    /// <summary>Evaluation context: the current document ($$ROOT/$$CURRENT) and user variables ($$this, $$item, ...).</summary>
    public sealed record Ctx(BsonValue Root, Dictionary<string, BsonValue>? Vars)
    {
        public Ctx With(string name, BsonValue value)
        {
            var vars = Vars is null ? new Dictionary<string, BsonValue>() : new Dictionary<string, BsonValue>(Vars);
            vars[name] = value;
            return this with { Vars = vars };
        }
    }

    /// <summary>Evaluates an expression; a null result means "missing".</summary>
    public static BsonValue? Eval(BsonValue e, Ctx c)
    {
        switch (e)
        {
            case BsonString s when s.Value.StartsWith("$$"):
            {
                var parts = s.Value[2..].Split('.');
                // $$NOW reads the clock on each evaluation, unlike MongoDB, which fixes it for the
                // whole statement.
                BsonValue? v = parts[0] switch
                {
                    "ROOT" or "CURRENT" => c.Root,
                    "NOW" => new BsonDateTime(DateTime.UtcNow),
                    "REMOVE" => null,
                    _ when c.Vars is not null && c.Vars.TryGetValue(parts[0], out var x) => x,
                    _ => throw new MongoError(17276, "Location17276", $"Use of undefined variable: {parts[0]}"),
                };
                return Path(v, parts, 1);
            }
            case BsonString s when s.Value.StartsWith('$'):
                return Path(c.Root, s.Value[1..].Split('.'), 0);
            case BsonDocument d when d.ElementCount == 1 && d.GetElement(0).Name.StartsWith('$'):
                return Operator(d.GetElement(0).Name, d[0], c);
            case BsonDocument d:
            {
                var r = new BsonDocument();
                foreach (var el in d)
                {
                    var v = Eval(el.Value, c);
                    if (v is not null) r[el.Name] = v;
                }
                return r;
            }
            case BsonArray a:
                return new BsonArray(a.Select(x => Eval(x, c) ?? BsonNull.Value));
            default:
                return e;
        }
    }

    /// <summary>Aggregation field path: arrays map over their sub-documents.</summary>
    public static BsonValue? Path(BsonValue? v, string[] parts, int i)
    {
        if (i == parts.Length) return v;
        if (v is BsonDocument d) return d.TryGetValue(parts[i], out var x) ? Path(x, parts, i + 1) : null;
        if (v is BsonArray a)
        {
            var r = new BsonArray();
            foreach (var e in a)
                if (e is BsonDocument or BsonArray && Path(e, parts, i) is { } x) r.Add(x);
            return r;
        }
        return null;
    }

    private static List<BsonValue?> Args(BsonValue arg, Ctx c) =>
        arg is BsonArray a ? a.Select(x => Eval(x, c)).ToList() : [Eval(arg, c)];

    private static BsonValue Nn(BsonValue? v) => v ?? BsonNull.Value;

    private static BsonValue? Operator(string op, BsonValue arg, Ctx c)
    {
        switch (op)
        {
            case "$literal": return arg;
            case "$eq": return Cmp(arg, c, r => r == 0);
            case "$ne": return Cmp(arg, c, r => r != 0);
            case "$gt": return Cmp(arg, c, r => r > 0);
            case "$gte": return Cmp(arg, c, r => r >= 0);
            case "$lt": return Cmp(arg, c, r => r < 0);
            case "$lte": return Cmp(arg, c, r => r <= 0);
            case "$and": return Args(arg, c).All(Values.IsTrue);
            case "$or": return Args(arg, c).Any(Values.IsTrue);
            case "$not": return !Values.IsTrue(Args(arg, c)[0]);
            case "$cond":
                if (arg is BsonDocument cd) return Values.IsTrue(Eval(cd["if"], c)) ? Eval(cd["then"], c) : Eval(cd["else"], c);
                return Values.IsTrue(Eval(arg[0], c)) ? Eval(arg[1], c) : Eval(arg[2], c);
            case "$ifNull":
                foreach (var x in arg.AsBsonArray) { var v = Eval(x, c); if (!Values.IsMissingOrNull(v)) return v; }
                return BsonNull.Value;
            // A non-array second argument fails with the driver's cast exception rather than
            // MongoDB's $in error.
            case "$in": { var a = Args(arg, c); return a[1]!.AsBsonArray.Any(x => Values.Equal(x, a[0])); }
            case "$size":
            {
                var v = Args(arg, c)[0];
                return v is BsonArray a ? a.Count : throw new MongoError(17124, "Location17124", $"The argument to $size must be an array. Type was: {v?.BsonType.ToString() ?? "missing"}");
            }
            case "$filter":
            {
                // Any non-array input gives null here, whereas MongoDB gives null only for null or
                // missing input and raises an error otherwise.
                if (Eval(arg["input"], c) is not BsonArray input) return BsonNull.Value;
                string name = arg.AsBsonDocument.GetValue("as", "this").AsString;
                var r = new BsonArray(input.Where(x => Values.IsTrue(Eval(arg["cond"], c.With(name, x)))));
                return arg.AsBsonDocument.TryGetValue("limit", out var lim) ? new BsonArray(r.Take(Eval(lim, c)!.ToInt32())) : r;
            }
            case "$objectToArray":
            {
                var v = Args(arg, c)[0];
                // Likewise, MongoDB raises an error on a non-document value rather than returning
                // null.
                if (v is not BsonDocument d) return BsonNull.Value;
                return new BsonArray(d.Select(el => new BsonDocument { { "k", el.Name }, { "v", el.Value } }));
            }
            case "$sum":
            {
                var a = Args(arg, c);
                return Sum(a.Count == 1 && a[0] is BsonArray arr ? arr.Cast<BsonValue?>().ToList() : a);
            }
            case "$regexMatch":
            {
                var input = Eval(arg["input"], c);
                var rx = Eval(arg["regex"], c);
                string options = arg.AsBsonDocument.TryGetValue("options", out var o) ? Eval(o, c)!.AsString : "";
                if (Values.IsMissingOrNull(input)) return false;
                if (!input!.IsString) throw new MongoError(51104, "Location51104", "$regexMatch needs 'input' to be of type string");
                // Options from a regex value and from the options field are concatenated here,
                // whereas MongoDB rejects options given in both places.
                return rx is BsonRegularExpression r ? Query.RegexMatch(input, r.Pattern, r.Options + options) : Query.RegexMatch(input, rx!.AsString, options);
            }
            case "$year": case "$month": case "$dayOfMonth":
            {
                // Any timezone argument is ignored and dates are always read in UTC, unlike
                // MongoDB.
                var v = Eval(arg is BsonDocument dd && dd.Contains("date") ? dd["date"] : arg is BsonArray one ? one[0] : arg, c);
                if (Values.IsMissingOrNull(v)) return BsonNull.Value;
                var t = ToDate(v!);
                return op switch { "$year" => t.Year, "$month" => t.Month, _ => t.Day };
            }
            case "$dateFromParts":
            {
                // Year defaults to 1970 and timezone or ISO-week fields are ignored here, whereas
                // MongoDB requires year or isoWeekYear.
                int Part(string name, int dflt) => arg.AsBsonDocument.TryGetValue(name, out var p) && Eval(p, c) is { } pv && !pv.IsBsonNull ? pv.ToInt32() : dflt;
                var local = new DateTime(Part("year", 1970), 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
                    .AddMonths(Part("month", 1) - 1).AddDays(Part("day", 1) - 1).AddHours(Part("hour", 0))
                    .AddMinutes(Part("minute", 0)).AddSeconds(Part("second", 0)).AddMilliseconds(Part("millisecond", 0));
                return new BsonDateTime(DateTime.SpecifyKind(local, DateTimeKind.Utc));
            }
            default:
                throw new MongoError(168, "InvalidPipelineOperator", $"Unrecognized expression '{op}'");
        }
    }

    private static bool Cmp(BsonValue arg, Ctx c, Func<int, bool> test)
    {
        var a = Args(arg, c);
        // Unlike queries, aggregation comparisons order a missing value before null.
        if (a[0] is null || a[1] is null) return test(a[0] is null ? (a[1] is null ? 0 : -1) : 1);
        return test(Values.Compare(a[0], a[1]));
    }

    /// <summary>$sum over a list of values; non-numbers are ignored.</summary>
    public static BsonValue Sum(IEnumerable<BsonValue?> items) =>
        items.Where(Values.IsNumber).Aggregate((BsonValue)0, (s, x) => Values.Add(s, x!));

    /// <summary>A BSON date, or a document holding one (DateTimeOffset/Timestamp stored as { DateTime: ..., ... }).</summary>
    private static DateTime ToDate(BsonValue v)
    {
        if (v.IsValidDateTime) return v.ToUniversalTime();
        // MongoDB raises this error for any document, so accepting a document that holds a date is
        // particular to this stub.
        if (v is BsonDocument d && d.Elements.FirstOrDefault(e => e.Value.IsValidDateTime) is { Value: not null } el) return el.Value.ToUniversalTime();
        throw new MongoError(16006, "Location16006", $"can't convert from BSON type {v.BsonType} to Date");
    }
}
