// Stand-in for a MongoDB server: aggregation expression evaluation (field paths, variables, operators).
using System.Globalization;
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
            case "$cmp": { var a = Args(arg, c); return Math.Sign(Values.Compare(a[0], a[1])); }
            case "$and": return Args(arg, c).All(Values.IsTrue);
            case "$or": return Args(arg, c).Any(Values.IsTrue);
            case "$not": return !Values.IsTrue(Args(arg, c)[0]);
            case "$cond":
                if (arg is BsonDocument cd) return Values.IsTrue(Eval(cd["if"], c)) ? Eval(cd["then"], c) : Eval(cd["else"], c);
                return Values.IsTrue(Eval(arg[0], c)) ? Eval(arg[1], c) : Eval(arg[2], c);
            case "$ifNull":
                foreach (var x in arg.AsBsonArray) { var v = Eval(x, c); if (!Values.IsMissingOrNull(v)) return v; }
                return BsonNull.Value;
            case "$switch":
                foreach (var b in arg["branches"].AsBsonArray)
                    if (Values.IsTrue(Eval(b["case"], c))) return Eval(b["then"], c);
                return arg.AsBsonDocument.TryGetValue("default", out var def) ? Eval(def, c)
                    : throw new MongoError(40066, "Location40066", "$switch could not find a matching branch");
            case "$in": { var a = Args(arg, c); return a[1]!.AsBsonArray.Any(x => Values.Equal(x, a[0])); }
            case "$size":
            {
                var v = Args(arg, c)[0];
                return v is BsonArray a ? a.Count : throw new MongoError(17124, "Location17124", $"The argument to $size must be an array. Type was: {v?.BsonType.ToString() ?? "missing"}");
            }
            case "$isArray": return Args(arg, c)[0] is BsonArray;
            case "$arrayElemAt":
            {
                var a = Args(arg, c);
                if (a[0] is not BsonArray arr) return BsonNull.Value;
                int i = a[1]!.ToInt32(); if (i < 0) i += arr.Count;
                return i >= 0 && i < arr.Count ? arr[i] : null;
            }
            case "$first": case "$last":
            {
                var v = Args(arg, c)[0];
                if (v is not BsonArray arr) return Values.IsMissingOrNull(v) ? BsonNull.Value : throw MongoError.BadValue($"{op}'s argument must be an array");
                return arr.Count == 0 ? null : op == "$first" ? arr[0] : arr[^1];
            }
            case "$concatArrays":
            {
                var r = new BsonArray();
                foreach (var v in Args(arg, c)) { if (v is not BsonArray a) return BsonNull.Value; r.AddRange(a); }
                return r;
            }
            case "$filter":
            {
                if (Eval(arg["input"], c) is not BsonArray input) return BsonNull.Value;
                string name = arg.AsBsonDocument.GetValue("as", "this").AsString;
                var r = new BsonArray(input.Where(x => Values.IsTrue(Eval(arg["cond"], c.With(name, x)))));
                return arg.AsBsonDocument.TryGetValue("limit", out var lim) ? new BsonArray(r.Take(Eval(lim, c)!.ToInt32())) : r;
            }
            case "$map":
            {
                if (Eval(arg["input"], c) is not BsonArray input) return BsonNull.Value;
                string name = arg.AsBsonDocument.GetValue("as", "this").AsString;
                return new BsonArray(input.Select(x => Nn(Eval(arg["in"], c.With(name, x)))));
            }
            case "$reduce":
            {
                if (Eval(arg["input"], c) is not BsonArray input) return BsonNull.Value;
                var acc = Nn(Eval(arg["initialValue"], c));
                foreach (var x in input) acc = Nn(Eval(arg["in"], c.With("this", x).With("value", acc)));
                return acc;
            }
            case "$objectToArray":
            {
                var v = Args(arg, c)[0];
                if (v is not BsonDocument d) return BsonNull.Value;
                return new BsonArray(d.Select(el => new BsonDocument { { "k", el.Name }, { "v", el.Value } }));
            }
            case "$arrayToObject":
            {
                var r = new BsonDocument();
                foreach (var x in Args(arg, c)[0]!.AsBsonArray)
                    if (x is BsonDocument kv) r[kv["k"].AsString] = kv["v"]; else r[x[0].AsString] = x[1];
                return r;
            }
            case "$mergeObjects":
            {
                var r = new BsonDocument();
                foreach (var v in Args(arg, c)) if (v is BsonDocument d) r.Merge(d, true);
                return r;
            }
            case "$getField":
            {
                var input = arg is BsonDocument gd && gd.Contains("input") ? Eval(gd["input"], c) : c.Root;
                string field = (arg is BsonDocument fd ? Eval(fd["field"], c) : arg)!.AsString;
                return input is BsonDocument idoc && idoc.TryGetValue(field, out var fv) ? fv : null;
            }
            case "$sum": case "$avg": case "$max": case "$min":
            {
                var a = Args(arg, c);
                var items = a.Count == 1 && a[0] is BsonArray arr ? arr.Cast<BsonValue?>().ToList() : a;
                return Accumulate(op, items);
            }
            case "$add":
            {
                var a = Args(arg, c);
                if (a.Any(Values.IsMissingOrNull)) return BsonNull.Value;
                var date = a.FirstOrDefault(x => x!.IsValidDateTime);
                long ms = 0; BsonValue sum = 0;
                foreach (var x in a) if (x!.IsValidDateTime) ms += x.AsBsonDateTime.MillisecondsSinceEpoch; else sum = Values.Add(sum, x);
                return date is null ? sum : new BsonDateTime(ms + sum.ToInt64());
            }
            case "$subtract":
            {
                var a = Args(arg, c);
                if (Values.IsMissingOrNull(a[0]) || Values.IsMissingOrNull(a[1])) return BsonNull.Value;
                if (a[0]!.IsValidDateTime && a[1]!.IsValidDateTime) return new BsonInt64(a[0]!.AsBsonDateTime.MillisecondsSinceEpoch - a[1]!.AsBsonDateTime.MillisecondsSinceEpoch);
                if (a[0]!.IsValidDateTime) return new BsonDateTime(a[0]!.AsBsonDateTime.MillisecondsSinceEpoch - a[1]!.ToInt64());
                return Values.Add(a[0]!, Negate(a[1]!));
            }
            case "$multiply":
            {
                var a = Args(arg, c);
                if (a.Any(Values.IsMissingOrNull)) return BsonNull.Value;
                if (a.Any(x => x!.IsDecimal128)) return a.Aggregate(1m, (p, x) => p * x!.ToDecimal());
                if (a.Any(x => x!.IsDouble)) return a.Aggregate(1.0, (p, x) => p * x!.ToDouble());
                long prod = a.Aggregate(1L, (p, x) => p * x!.ToInt64());
                return a.Any(x => x!.IsInt64) || prod is > int.MaxValue or < int.MinValue ? prod : (int)prod;
            }
            case "$divide":
            {
                var a = Args(arg, c);
                if (Values.IsMissingOrNull(a[0]) || Values.IsMissingOrNull(a[1])) return BsonNull.Value;
                if (a[1]!.ToDouble() == 0) throw MongoError.BadValue("can't $divide by zero");
                return a[0]!.IsDecimal128 || a[1]!.IsDecimal128 ? new BsonDecimal128(a[0]!.ToDecimal() / a[1]!.ToDecimal()) : a[0]!.ToDouble() / a[1]!.ToDouble();
            }
            case "$mod": { var a = Args(arg, c); return a[0]!.IsDouble || a[1]!.IsDouble ? a[0]!.ToDouble() % a[1]!.ToDouble() : Values.Add(0, a[0]!.ToInt64() % a[1]!.ToInt64()); }
            case "$abs": { var v = Args(arg, c)[0]; return Values.IsMissingOrNull(v) ? BsonNull.Value : v!.ToDouble() < 0 ? Negate(v) : v; }
            case "$concat":
            {
                var a = Args(arg, c);
                return a.Any(Values.IsMissingOrNull) ? BsonNull.Value : string.Concat(a.Select(x => x!.AsString));
            }
            case "$toLower": case "$toUpper":
            {
                var v = Args(arg, c)[0];
                string s = Values.IsMissingOrNull(v) ? "" : v!.IsString ? v.AsString : ToStr(v);
                return op == "$toLower" ? s.ToLowerInvariant() : s.ToUpperInvariant();
            }
            case "$strLenCP": return Args(arg, c)[0]!.AsString.Length;
            case "$substrCP": case "$substr":
            {
                var a = Args(arg, c);
                string s = Values.IsMissingOrNull(a[0]) ? "" : a[0]!.AsString;
                int start = Math.Min(a[1]!.ToInt32(), s.Length), len = a[2]!.ToInt32();
                return len < 0 || start + len > s.Length ? s[start..] : s.Substring(start, len);
            }
            case "$indexOfCP":
            {
                var a = Args(arg, c);
                if (Values.IsMissingOrNull(a[0])) return BsonNull.Value;
                return a[0]!.AsString.IndexOf(a[1]!.AsString, a.Count > 2 ? a[2]!.ToInt32() : 0, StringComparison.Ordinal);
            }
            case "$regexMatch":
            {
                var input = Eval(arg["input"], c);
                var rx = Eval(arg["regex"], c);
                string options = arg.AsBsonDocument.TryGetValue("options", out var o) ? Eval(o, c)!.AsString : "";
                if (Values.IsMissingOrNull(input)) return false;
                if (!input!.IsString) throw new MongoError(51104, "Location51104", "$regexMatch needs 'input' to be of type string");
                return rx is BsonRegularExpression r ? Query.RegexMatch(input, r.Pattern, r.Options + options) : Query.RegexMatch(input, rx!.AsString, options);
            }
            case "$toString": { var v = Args(arg, c)[0]; return Values.IsMissingOrNull(v) ? BsonNull.Value : ToStr(v!); }
            case "$toInt": case "$toLong": case "$toDouble": case "$toDecimal": case "$toBool":
            {
                var v = Args(arg, c)[0];
                if (Values.IsMissingOrNull(v)) return BsonNull.Value;
                if (v!.IsString) v = decimal.Parse(v.AsString, CultureInfo.InvariantCulture);
                if (v.IsValidDateTime) v = v.AsBsonDateTime.MillisecondsSinceEpoch;
                if (v.IsBoolean) v = v.AsBoolean ? 1 : 0;
                return op switch { "$toInt" => v.ToInt32(), "$toLong" => v.ToInt64(), "$toDouble" => v.ToDouble(), "$toBool" => Values.IsTrue(v), _ => new BsonDecimal128(v.ToDecimal()) };
            }
            case "$year": case "$month": case "$dayOfMonth": case "$hour": case "$minute": case "$second":
            case "$millisecond": case "$dayOfWeek": case "$dayOfYear":
            {
                var (dateExpr, tz) = arg is BsonDocument dd && dd.Contains("date") ? (dd["date"], dd.GetValue("timezone", BsonNull.Value)) : (arg is BsonArray one ? one[0] : arg, BsonNull.Value);
                var v = Eval(dateExpr, c);
                if (Values.IsMissingOrNull(v)) return BsonNull.Value;
                var t = Local(ToDate(v!), Eval(tz, c));
                return op switch
                {
                    "$year" => t.Year, "$month" => t.Month, "$dayOfMonth" => t.Day, "$hour" => t.Hour, "$minute" => t.Minute,
                    "$second" => t.Second, "$millisecond" => t.Millisecond, "$dayOfWeek" => (int)t.DayOfWeek + 1, _ => t.DayOfYear,
                };
            }
            case "$dateFromParts":
            {
                int Part(string name, int dflt) => arg.AsBsonDocument.TryGetValue(name, out var p) && Eval(p, c) is { } pv && !pv.IsBsonNull ? pv.ToInt32() : dflt;
                var local = new DateTime(Part("year", 1970), 1, 1, 0, 0, 0, DateTimeKind.Unspecified)
                    .AddMonths(Part("month", 1) - 1).AddDays(Part("day", 1) - 1).AddHours(Part("hour", 0))
                    .AddMinutes(Part("minute", 0)).AddSeconds(Part("second", 0)).AddMilliseconds(Part("millisecond", 0));
                return new BsonDateTime(FromLocal(local, arg.AsBsonDocument.TryGetValue("timezone", out var tz) ? Eval(tz, c) : null));
            }
            case "$dateTrunc":
            {
                var v = Eval(arg["date"], c);
                if (Values.IsMissingOrNull(v)) return BsonNull.Value;
                var tz = arg.AsBsonDocument.TryGetValue("timezone", out var tzv) ? Eval(tzv, c) : null;
                var t = Local(ToDate(v!), tz);
                string unit = Eval(arg["unit"], c)!.AsString;
                int bin = arg.AsBsonDocument.TryGetValue("binSize", out var b) ? Eval(b, c)!.ToInt32() : 1;
                DateTime r = unit switch
                {
                    "year" => new DateTime(t.Year - (t.Year - 2000) % bin, 1, 1),
                    "quarter" or "month" => new DateTime(t.Year, 1, 1).AddMonths(((t.Month - 1) / (unit == "quarter" ? 3 : 1) / bin) * bin * (unit == "quarter" ? 3 : 1)),
                    "week" => t.Date.AddDays(-(((int)t.DayOfWeek - StartOfWeek(arg, c) + 7) % 7)),
                    "day" => t.Date,
                    "hour" => new DateTime(t.Year, t.Month, t.Day, t.Hour - t.Hour % bin, 0, 0),
                    "minute" => new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute - t.Minute % bin, 0),
                    "second" => new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second),
                    _ => throw MongoError.BadValue($"unknown $dateTrunc unit: {unit}"),
                };
                return new BsonDateTime(FromLocal(DateTime.SpecifyKind(r, DateTimeKind.Unspecified), tz));
            }
            default:
                throw new MongoError(168, "InvalidPipelineOperator", $"Unrecognized expression '{op}'");
        }
    }

    private static int StartOfWeek(BsonValue arg, Ctx c) =>
        arg.AsBsonDocument.TryGetValue("startOfWeek", out var s) && Eval(s, c) is { IsString: true } sv
            ? (int)Enum.Parse<DayOfWeek>(sv.AsString.Length <= 3 ? Enum.GetNames<DayOfWeek>().First(n => n.StartsWith(sv.AsString, StringComparison.OrdinalIgnoreCase)) : sv.AsString, true)
            : 0;

    private static BsonValue Negate(BsonValue v) => v.BsonType switch
    {
        BsonType.Int32 => -v.AsInt32, BsonType.Int64 => -v.AsInt64, BsonType.Decimal128 => new BsonDecimal128(-v.ToDecimal()), _ => -v.ToDouble(),
    };

    private static string ToStr(BsonValue v) => v.BsonType switch
    {
        BsonType.String => v.AsString,
        BsonType.ObjectId => v.AsObjectId.ToString(),
        BsonType.DateTime => v.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture),
        BsonType.Double => v.AsDouble.ToString(CultureInfo.InvariantCulture),
        BsonType.Decimal128 => v.ToDecimal().ToString(CultureInfo.InvariantCulture),
        BsonType.Boolean => v.AsBoolean ? "true" : "false",
        _ => v.ToString()!,
    };

    private static bool Cmp(BsonValue arg, Ctx c, Func<int, bool> test)
    {
        var a = Args(arg, c);
        // Unlike queries, aggregation comparisons order a missing value before null.
        if (a[0] is null || a[1] is null) return test(a[0] is null ? (a[1] is null ? 0 : -1) : 1);
        return test(Values.Compare(a[0], a[1]));
    }

    /// <summary>$sum/$avg/$min/$max over a list of values (non-numbers ignored by $sum/$avg, null/missing by $min/$max).</summary>
    public static BsonValue Accumulate(string op, IEnumerable<BsonValue?> items)
    {
        switch (op)
        {
            case "$sum": return items.Where(Values.IsNumber).Aggregate((BsonValue)0, (s, x) => Values.Add(s, x!));
            case "$avg":
            {
                var nums = items.Where(Values.IsNumber).ToList();
                if (nums.Count == 0) return BsonNull.Value;
                var sum = nums.Aggregate((BsonValue)0, (s, x) => Values.Add(s, x!));
                return sum.IsDecimal128 ? new BsonDecimal128(sum.ToDecimal() / nums.Count) : sum.ToDouble() / nums.Count;
            }
            default:
            {
                BsonValue? best = null;
                foreach (var x in items.Where(x => !Values.IsMissingOrNull(x)))
                    if (best is null || (op == "$max" ? Values.Compare(x, best) > 0 : Values.Compare(x, best) < 0)) best = x;
                return best ?? BsonNull.Value;
            }
        }
    }

    /// <summary>A BSON date, or a document holding one (DateTimeOffset/Timestamp stored as { DateTime: ..., ... }).</summary>
    private static DateTime ToDate(BsonValue v)
    {
        if (v.IsValidDateTime) return v.ToUniversalTime();
        if (v is BsonDocument d && d.Elements.FirstOrDefault(e => e.Value.IsValidDateTime) is { Value: not null } el) return el.Value.ToUniversalTime();
        throw new MongoError(16006, "Location16006", $"can't convert from BSON type {v.BsonType} to Date");
    }

    private static TimeSpan Offset(BsonValue? tz, DateTime utc)
    {
        if (tz is null || !tz.IsString || tz.AsString is "UTC" or "GMT" or "Z") return TimeSpan.Zero;
        string s = tz.AsString;
        if (s[0] is '+' or '-')
        {
            var digits = s[1..].Replace(":", "");
            var ts = new TimeSpan(int.Parse(digits[..2]), digits.Length > 2 ? int.Parse(digits[2..]) : 0, 0);
            return s[0] == '-' ? -ts : ts;
        }
        return TimeZoneInfo.FindSystemTimeZoneById(s).GetUtcOffset(utc);
    }

    private static DateTime Local(DateTime utc, BsonValue? tz) => DateTime.SpecifyKind(utc + Offset(tz, utc), DateTimeKind.Unspecified);

    private static DateTime FromLocal(DateTime local, BsonValue? tz) => DateTime.SpecifyKind(local - Offset(tz, local), DateTimeKind.Utc);
}
