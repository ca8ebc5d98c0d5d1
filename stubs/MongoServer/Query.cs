// Stand-in for a MongoDB server: query filter matching ($eq ... $regex, $elemMatch, $expr) with array semantics.
using System.Text.RegularExpressions;
using MongoDB.Bson;

namespace MongoServer;

internal static class Query
{
    public static bool Matches(BsonDocument doc, BsonDocument? filter, Dictionary<string, BsonValue>? vars = null)
    {
        if (filter is null) return true;
        foreach (var e in filter)
        {
            bool ok = e.Name switch
            {
                "$and" => e.Value.AsBsonArray.All(f => Matches(doc, f.AsBsonDocument, vars)),
                "$or" => e.Value.AsBsonArray.Any(f => Matches(doc, f.AsBsonDocument, vars)),
                "$expr" => Values.IsTrue(Expr.Eval(e.Value, new Expr.Ctx(doc, vars))),
                _ when e.Name.StartsWith('$') => throw MongoError.BadValue($"unknown top level operator: {e.Name}"),
                _ => MatchField(doc, e.Name, e.Value),
            };
            if (!ok) return false;
        }
        return true;
    }

    private static bool IsOperatorDoc(BsonValue v) =>
        v is BsonDocument d && d.ElementCount > 0 && d.GetElement(0).Name.StartsWith('$');

    private static bool MatchField(BsonDocument doc, string path, BsonValue cond)
    {
        var values = Values.Resolve(doc, path.Split('.'));
        if (!IsOperatorDoc(cond)) return MatchEq(values, cond);
        var ops = cond.AsBsonDocument;
        foreach (var op in ops)
        {
            if (op.Name == "$options") continue;
            if (!MatchOp(values, op.Name, op.Value, ops)) return false;
        }
        return true;
    }

    /// <summary>True when the predicate holds for a value or, for an array, for the array or any of its elements.</summary>
    private static bool Any(List<BsonValue?> values, Func<BsonValue?, bool> pred) =>
        values.Any(v => pred(v) || (v is BsonArray a && a.Any(x => pred(x))));

    private static bool MatchEq(List<BsonValue?> values, BsonValue cond)
    {
        if (cond is BsonRegularExpression rx) return Any(values, v => RegexMatch(v, rx.Pattern, rx.Options));
        if (cond.IsBsonNull) return values.Any(v => Values.IsMissingOrNull(v) || (v is BsonArray a && a.Any(x => x.IsBsonNull)));
        return Any(values, v => v is not null && Values.SameBracket(v, cond) && Values.Equal(v, cond));
    }

    private static bool MatchOp(List<BsonValue?> values, string op, BsonValue arg, BsonDocument ops)
    {
        switch (op)
        {
            case "$eq": return MatchEq(values, arg);
            case "$ne": return !MatchEq(values, arg);
            case "$gt": return Any(values, v => Cmp(v, arg) is > 0);
            case "$gte": return Any(values, v => Cmp(v, arg) is >= 0);
            case "$lt": return Any(values, v => Cmp(v, arg) is < 0);
            case "$lte": return Any(values, v => Cmp(v, arg) is <= 0);
            case "$in": return arg.AsBsonArray.Any(x => MatchEq(values, x));
            case "$exists": return values.Any(v => v is not null) == Values.IsTrue(arg);
            case "$regex":
                string options = ops.TryGetValue("$options", out var o) ? o.AsString : "";
                // Options on a regex value and in $options are concatenated here, whereas MongoDB
                // rejects options set in both.
                if (arg is BsonRegularExpression r) return Any(values, v => RegexMatch(v, r.Pattern, r.Options + options));
                return Any(values, v => RegexMatch(v, arg.AsString, options));
            case "$not":
                return IsOperatorDoc(arg)
                    ? !arg.AsBsonDocument.Where(x => x.Name != "$options").All(x => MatchOp(values, x.Name, x.Value, arg.AsBsonDocument))
                    : !MatchEq(values, arg);
            case "$elemMatch":
                var sub = arg.AsBsonDocument;
                bool operatorForm = IsOperatorDoc(sub) && sub.GetElement(0).Name is not ("$and" or "$or" or "$expr");
                return values.Any(v => v is BsonArray a && a.Any(x => operatorForm
                    ? sub.Where(s => s.Name != "$options").All(s => MatchOp([x], s.Name, s.Value, sub))
                    : x is BsonDocument xd && Matches(xd, sub)));
            // Operators such as $nin, $all, $size, $type and $mod, which MongoDB supports, end
            // here with an error.
            default: throw MongoError.BadValue($"unknown operator: {op}");
        }
    }

    /// <summary>Compares within one type bracket only (as MongoDB does); null when the types differ.</summary>
    private static int? Cmp(BsonValue? v, BsonValue arg)
    {
        if (v is null) return arg.IsBsonNull ? 0 : null;
        return Values.SameBracket(v, arg) ? Values.Compare(v, arg) : null;
    }

    public static bool RegexMatch(BsonValue? v, string pattern, string options) =>
        v is not null && (v.IsString || v.IsBsonSymbol) && MakeRegex(pattern, options).IsMatch(v.ToString()!);

    public static Regex MakeRegex(string pattern, string options)
    {
        var o = RegexOptions.CultureInvariant;
        foreach (char c in options)
            o |= c switch { 'i' => RegexOptions.IgnoreCase, 'm' => RegexOptions.Multiline, 's' => RegexOptions.Singleline, 'x' => RegexOptions.IgnorePatternWhitespace, _ => 0 };
        // Patterns run on the .NET regex engine with a two-second timeout, so syntax that differs
        // from MongoDB's PCRE may match differently.
        return new Regex(pattern, o, TimeSpan.FromSeconds(2));
    }
}
