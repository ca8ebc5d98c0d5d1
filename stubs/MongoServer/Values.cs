// Stand-in for a MongoDB server: BSON value helpers (comparison order, numbers, field paths, errors).
using System.Globalization;
using System.Text;
using MongoDB.Bson;

namespace MongoServer;

/// <summary>A command failure reported to the client as { ok: 0, errmsg, code, codeName }.</summary>
internal sealed class MongoError(int code, string codeName, string message) : Exception(message)
{
    public int Code { get; } = code;
    public string CodeName { get; } = codeName;
    public static MongoError BadValue(string message) => new(2, "BadValue", message);
}

internal static class Values
{
    // MongoDB's cross-type sort order; numbers share one rank, as do strings and symbols.
    private static int Rank(BsonValue? v) => v?.BsonType switch
    {
        null or BsonType.Undefined or BsonType.Null => 1,
        BsonType.MinKey => 0,
        BsonType.Int32 or BsonType.Int64 or BsonType.Double or BsonType.Decimal128 => 2,
        BsonType.String or BsonType.Symbol => 3,
        BsonType.Document => 4,
        BsonType.Array => 5,
        BsonType.Binary => 6,
        BsonType.ObjectId => 7,
        BsonType.Boolean => 8,
        BsonType.DateTime => 9,
        BsonType.Timestamp => 10,
        BsonType.RegularExpression => 11,
        _ => 12,
    };

    public static bool IsNumber(BsonValue? v) => v is not null && v.IsNumeric;
    public static bool IsMissingOrNull(BsonValue? v) => v is null || v.IsBsonNull || v.IsBsonUndefined;
    public static bool SameBracket(BsonValue? a, BsonValue? b) => Rank(a) == Rank(b);

    public static int Compare(BsonValue? a, BsonValue? b)
    {
        int ra = Rank(a), rb = Rank(b);
        if (ra != rb) return ra.CompareTo(rb);
        switch (ra)
        {
            case 2: return CompareNumbers(a!, b!);
            case 3: return string.CompareOrdinal(a!.ToString(), b!.ToString());
            case 4:
            {
                var da = a!.AsBsonDocument; var db = b!.AsBsonDocument;
                for (int i = 0; i < Math.Min(da.ElementCount, db.ElementCount); i++)
                {
                    int c = Rank(da[i]).CompareTo(Rank(db[i]));
                    if (c == 0) c = string.CompareOrdinal(da.GetElement(i).Name, db.GetElement(i).Name);
                    if (c == 0) c = Compare(da[i], db[i]);
                    if (c != 0) return c;
                }
                return da.ElementCount.CompareTo(db.ElementCount);
            }
            case 5:
            {
                var xa = a!.AsBsonArray; var xb = b!.AsBsonArray;
                for (int i = 0; i < Math.Min(xa.Count, xb.Count); i++)
                {
                    int c = Compare(xa[i], xb[i]);
                    if (c != 0) return c;
                }
                return xa.Count.CompareTo(xb.Count);
            }
            case 8: return a!.AsBoolean.CompareTo(b!.AsBoolean);
            case 9: return a!.AsBsonDateTime.MillisecondsSinceEpoch.CompareTo(b!.AsBsonDateTime.MillisecondsSinceEpoch);
            case 1: case 0: case 12: return 0;
            default: return a!.CompareTo(b!); // ObjectId, binary, timestamp, regex: the library's order
        }
    }

    public static bool Equal(BsonValue? a, BsonValue? b) => Compare(a, b) == 0;

    private static int CompareNumbers(BsonValue a, BsonValue b)
    {
        if (a.BsonType is BsonType.Int32 or BsonType.Int64 && b.BsonType is BsonType.Int32 or BsonType.Int64)
            return a.ToInt64().CompareTo(b.ToInt64());
        if (a.BsonType == BsonType.Decimal128 || b.BsonType == BsonType.Decimal128)
        {
            if (TryDecimal(a, out var x) && TryDecimal(b, out var y)) return x.CompareTo(y);
        }
        // An int64 against a double is compared as two doubles, so 9007199254740993 (2^53+1)
        // equals the double 9007199254740992 here. MongoDB compares mixed numbers exactly and
        // orders them apart.
        return a.ToDouble().CompareTo(b.ToDouble());
    }

    public static bool TryDecimal(BsonValue v, out decimal d)
    {
        try { d = v.BsonType == BsonType.Double ? (decimal)v.AsDouble : v.ToDecimal(); return true; }
        catch (OverflowException) { d = 0; return false; }
    }

    /// <summary>Adds two numbers the way $sum/$add do: int32 widens to int64 on overflow, then double, and decimal wins.</summary>
    public static BsonValue Add(BsonValue a, BsonValue b)
    {
        // .NET decimal holds about 28 significant digits up to roughly 7.9e28, so sums beyond that
        // lose digits or throw OverflowException. MongoDB adds in 34-digit Decimal128.
        if (a.IsDecimal128 || b.IsDecimal128) return new BsonDecimal128(a.ToDecimal() + b.ToDecimal());
        if (a.IsDouble || b.IsDouble) return new BsonDouble(a.ToDouble() + b.ToDouble());
        long sum;
        try { sum = checked(a.ToInt64() + b.ToInt64()); } catch (OverflowException) { return new BsonDouble(a.ToDouble() + b.ToDouble()); }
        return a.IsInt64 || b.IsInt64 || sum is > int.MaxValue or < int.MinValue ? new BsonInt64(sum) : new BsonInt32((int)sum);
    }

    public static bool IsTrue(BsonValue? v) => v switch
    {
        null => false,
        _ when v.IsBsonNull || v.IsBsonUndefined => false,
        _ when v.IsBoolean => v.AsBoolean,
        _ when v.IsNumeric => v.ToDouble() != 0,
        _ => true,
    };

    /// <summary>A string that is equal for values MongoDB considers equal (used for group and distinct keys).</summary>
    public static string Key(BsonValue? v)
    {
        var sb = new StringBuilder();
        void Write(BsonValue? x)
        {
            switch (Rank(x))
            {
                case 1: sb.Append("null"); break;
                // Numbers are keyed by their double value, so int64s that round to the same
                // double, such as 2^53 and 2^53+1, fall into one group here; MongoDB keeps them
                // apart.
                case 2: sb.Append("n:").Append(x!.IsDecimal128 ? x.ToDecimal().ToString(CultureInfo.InvariantCulture) : x.ToDouble().ToString("R", CultureInfo.InvariantCulture)); break;
                case 3: sb.Append("s:").Append(x!.ToString()!.Replace("\\", "\\\\").Replace("|", "\\|")).Append('|'); break;
                case 4:
                    sb.Append('{');
                    foreach (var e in x!.AsBsonDocument) { sb.Append(e.Name).Append(':'); Write(e.Value); sb.Append(','); }
                    sb.Append('}'); break;
                case 5:
                    sb.Append('[');
                    foreach (var e in x!.AsBsonArray) { Write(e); sb.Append(','); }
                    sb.Append(']'); break;
                default: sb.Append(x!.BsonType).Append(':').Append(x.ToJson()); break;
            }
        }
        Write(v);
        return sb.ToString();
    }

    // ---- field paths on documents (no array fan-out) ----

    public static BsonValue? Get(BsonValue? v, string path)
    {
        foreach (var part in path.Split('.'))
        {
            if (v is BsonDocument d) v = d.TryGetValue(part, out var x) ? x : null;
            else if (v is BsonArray a && int.TryParse(part, out int i)) v = i >= 0 && i < a.Count ? a[i] : null;
            else return null;
        }
        return v;
    }

    /// <summary>Sets a dotted path, creating sub-documents (and padding arrays) on the way.</summary>
    public static void Set(BsonDocument doc, string path, BsonValue value)
    {
        var parts = path.Split('.');
        BsonValue cur = doc;
        for (int i = 0; i < parts.Length; i++)
        {
            bool last = i == parts.Length - 1;
            if (cur is BsonDocument d)
            {
                if (last) { d[parts[i]] = value; return; }
                // A scalar met mid-path is overwritten with a new sub-document, so setting a.b on
                // { a: 5 } gives { a: { b: ... } }. MongoDB's $set fails there with PathNotViable
                // instead.
                if (!d.TryGetValue(parts[i], out var next) || !(next.IsBsonDocument || next.IsBsonArray))
                    d[parts[i]] = next = new BsonDocument();
                cur = next;
            }
            else if (cur is BsonArray a && int.TryParse(parts[i], out int idx))
            {
                while (a.Count <= idx) a.Add(BsonNull.Value);
                if (last) { a[idx] = value; return; }
                if (!(a[idx].IsBsonDocument || a[idx].IsBsonArray)) a[idx] = new BsonDocument();
                cur = a[idx];
            }
            else throw new MongoError(28, "PathNotViable", $"Cannot create field '{parts[i]}' in element {cur.ToJson()}");
        }
    }

    public static void Remove(BsonDocument doc, string path)
    {
        int dot = path.LastIndexOf('.');
        var parent = dot < 0 ? doc : Get(doc, path[..dot]);
        string name = path[(dot + 1)..];
        if (parent is BsonDocument pd) pd.Remove(name);
        else if (parent is BsonArray pa && int.TryParse(name, out int i) && i < pa.Count) pa[i] = BsonNull.Value;
    }

    /// <summary>
    /// Query-style resolution: arrays met on the way fan out over their sub-documents, so
    /// "Messages.CreationTime" yields one value per message. A missing value is a null reference.
    /// </summary>
    public static List<BsonValue?> Resolve(BsonValue? v, string[] parts, int i = 0)
    {
        if (i == parts.Length) return [v];
        var result = new List<BsonValue?>();
        if (v is BsonDocument d) result.AddRange(Resolve(d.TryGetValue(parts[i], out var x) ? x : null, parts, i + 1));
        else if (v is BsonArray a)
        {
            if (int.TryParse(parts[i], out int idx) && idx >= 0 && idx < a.Count) result.AddRange(Resolve(a[idx], parts, i + 1));
            foreach (var e in a)
                if (e is BsonDocument) result.AddRange(Resolve(e, parts, i));
            if (result.Count == 0) result.Add(null);
        }
        else result.Add(null);
        return result;
    }
}
