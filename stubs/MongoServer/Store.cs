// Stand-in for a MongoDB server: in-memory databases, collections, index specs (unique enforcement) and cursors.
using MongoDB.Bson;

namespace MongoServer;

internal sealed class Collection(string ns)
{
    public string Ns { get; } = ns;
    /// <summary>Stored documents in insertion order. A stored document is never changed in place; updates replace it.</summary>
    public List<BsonDocument> Docs { get; } = [];
    public List<BsonDocument> Indexes { get; } = [new BsonDocument { { "v", 2 }, { "key", new BsonDocument("_id", 1) }, { "name", "_id_" } }];

    /// <summary>Throws E11000 when the document would duplicate a unique index key (ignoring the document it replaces).</summary>
    public void CheckUnique(BsonDocument doc, BsonDocument? replacing = null)
    {
        foreach (var index in Indexes.Where(i => i["name"] == "_id_" || i.GetValue("unique", false).ToBoolean()))
        {
            if (DuplicateOf(index, doc, Docs.Where(d => !ReferenceEquals(d, replacing))) is { } key)
                throw DuplicateKey(index, key);
        }
    }

    public static BsonArray? DuplicateOf(BsonDocument index, BsonDocument doc, IEnumerable<BsonDocument> others)
    {
        var spec = index["key"].AsBsonDocument;
        var key = KeyOf(spec, doc);
        if (index.GetValue("sparse", false).ToBoolean() && key.All(v => v.IsBsonNull)) return null;
        // An array field is keyed as one whole value, so [1,2] and [2,3] don't collide here,
        // though MongoDB's unique multikey index rejects the shared element 2. A
        // partialFilterExpression is also ignored.
        return others.Any(o => Values.Equal(KeyOf(spec, o), key)) ? key : null;
    }

    private static BsonArray KeyOf(BsonDocument spec, BsonDocument doc) => new(spec.Names.Select(n => Values.Get(doc, n) ?? BsonNull.Value));

    public MongoError DuplicateKey(BsonDocument index, BsonArray key)
    {
        var names = index["key"].AsBsonDocument.Names.ToList();
        var dup = new BsonDocument(names.Select((n, i) => new BsonElement(n, key[i])));
        return new MongoError(11000, "DuplicateKey", $"E11000 duplicate key error collection: {Ns} index: {index["name"]} dup key: {dup.ToJson()}");
    }
}

internal sealed class Store
{
    private readonly Dictionary<string, Dictionary<string, Collection>> _dbs = [];
    /// <summary>
    /// Open cursors stay here until they are fully read or killed, with no idle timeout. MongoDB
    /// closes idle cursors after ten minutes by default.
    /// </summary>
    private readonly Dictionary<long, (string Ns, List<BsonDocument> Docs, int Pos)> _cursors = [];
    private long _nextCursorId = 1000;

    public Collection? Get(string db, string name) =>
        _dbs.TryGetValue(db, out var colls) && colls.TryGetValue(name, out var c) ? c : null;

    public Collection GetOrCreate(string db, string name, out bool created)
    {
        if (!_dbs.TryGetValue(db, out var colls)) _dbs[db] = colls = [];
        created = !colls.TryGetValue(name, out var c);
        if (created) colls[name] = c = new Collection($"{db}.{name}");
        return c!;
    }

    /// <summary>Builds a cursor reply; documents past the first batch stay in an open cursor for getMore.</summary>
    public BsonDocument CursorReply(string ns, List<BsonDocument> docs, int? batchSize, bool singleBatch = false)
    {
        int take = batchSize is > 0 ? batchSize.Value : 101;
        var batch = docs.Take(take).ToList();
        long id = 0;
        if (!singleBatch && docs.Count > take)
        {
            id = ++_nextCursorId;
            _cursors[id] = (ns, docs, take);
        }
        return Reply(ns, id, "firstBatch", batch);
    }

    public BsonDocument GetMore(long id, int? batchSize)
    {
        if (!_cursors.TryGetValue(id, out var cur))
            throw new MongoError(43, "CursorNotFound", $"cursor id {id} not found");
        int take = batchSize is > 0 ? batchSize.Value : 1000;
        var batch = cur.Docs.Skip(cur.Pos).Take(take).ToList();
        int pos = cur.Pos + batch.Count;
        if (pos >= cur.Docs.Count) { _cursors.Remove(id); id = 0; }
        else _cursors[id] = cur with { Pos = pos };
        return Reply(cur.Ns, id, "nextBatch", batch);
    }

    public bool KillCursor(long id) => _cursors.Remove(id);

    private static BsonDocument Reply(string ns, long id, string field, List<BsonDocument> batch) => new()
    {
        { "cursor", new BsonDocument { { field, new BsonArray(batch) }, { "id", id }, { "ns", ns } } },
        { "ok", 1.0 },
    };
}
