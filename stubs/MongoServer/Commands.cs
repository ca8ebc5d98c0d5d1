// Stand-in for a MongoDB server: command dispatch (handshake, CRUD, aggregate, cursors, indexes, collections).
using MongoDB.Bson;

namespace MongoServer;

/// <summary>
/// Runs each MongoDB command under one lock against a single in-memory Store, so commands from all
/// connections run one at a time. Dispatch picks the handler from the name of the command
/// document's first element. Every exception becomes an { ok: 0 } reply, and unexpected ones are
/// reported as BadValue. Insert and update report errors per statement and stop at the first one
/// when the command is ordered.
/// </summary>
internal sealed class Commands
{
    private readonly Store _store = new();
    private readonly object _lock = new();
    private int _connectionIds;

    public int NewConnectionId() => Interlocked.Increment(ref _connectionIds);

    /// <summary>Runs one command; failures come back as { ok: 0, errmsg, code, codeName }.</summary>
    public BsonDocument Handle(BsonDocument cmd, string db, int connectionId)
    {
        try
        {
            lock (_lock) return Dispatch(cmd, db, connectionId);
        }
        catch (MongoError e)
        {
            return Error(e);
        }
        catch (Exception e)
        {
            // Malformed arguments (wrong BSON types, missing fields) surface as casts or lookups that fail.
            return Error(MongoError.BadValue($"{e.GetType().Name}: {e.Message}"));
        }
    }

    private static BsonDocument Error(MongoError e) =>
        new() { { "ok", 0.0 }, { "errmsg", e.Message }, { "code", e.Code }, { "codeName", e.CodeName } };

    private static BsonDocument Ok(BsonDocument? fields = null)
    {
        var r = fields ?? [];
        r["ok"] = 1.0;
        return r;
    }

    private BsonDocument Dispatch(BsonDocument cmd, string db, int connectionId)
    {
        string name = cmd.GetElement(0).Name;
        BsonValue arg = cmd[0];
        switch (name)
        {
            case "hello": case "isMaster": case "ismaster":
                // The limits and wire versions here are fixed, whereas a real server reports those
                // of its own build.
                return Ok(new BsonDocument
                {
                    { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                    { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48_000_000 }, { "maxWriteBatchSize", 100_000 },
                    { "localTime", new BsonDateTime(DateTime.UtcNow) }, { "logicalSessionTimeoutMinutes", 30 },
                    { "connectionId", connectionId }, { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "readOnly", false },
                });
            case "ping": case "endSessions":
                return Ok();
            case "createIndexes": return CreateIndexes(cmd, db);
            case "find": return Find(cmd, db);
            case "getMore": return _store.GetMore(arg.ToInt64(), BatchSize(cmd, "batchSize"));
            case "killCursors":
            {
                var ids = cmd["cursors"].AsBsonArray;
                var killed = ids.Where(id => _store.KillCursor(id.ToInt64())).ToList();
                return Ok(new BsonDocument
                {
                    { "cursorsKilled", new BsonArray(killed) }, { "cursorsNotFound", new BsonArray(ids.Except(killed)) },
                    { "cursorsAlive", new BsonArray() }, { "cursorsUnknown", new BsonArray() },
                });
            }
            case "aggregate":
            {
                var coll = arg.IsString ? _store.Get(db, arg.AsString) : null;
                var pipeline = cmd["pipeline"].AsBsonArray;
                if (pipeline.Any(s => s.AsBsonDocument.GetElement(0).Name is "$out" or "$merge"))
                    throw new MongoError(40324, "Location40324", "$out/$merge are not supported by the stand-in");
                var docs = Pipeline.Run(coll?.Docs ?? [], pipeline, Let(cmd));
                return _store.CursorReply($"{db}.{(arg.IsString ? arg.AsString : "$cmd.aggregate")}", docs, BatchSize(cmd));
            }
            case "distinct":
            {
                var key = cmd["key"].AsString.Split('.');
                var values = Match(db, arg.AsString, cmd.GetValue("query", BsonNull.Value) as BsonDocument)
                    .SelectMany(d => Values.Resolve(d, key))
                    .SelectMany(v => v is BsonArray a ? a.Cast<BsonValue?>() : [v])
                    .Where(v => v is not null).DistinctBy(Values.Key);
                return Ok(new BsonDocument("values", new BsonArray(values)));
            }
            case "insert": return Insert(cmd, db);
            case "update": return UpdateCommand(cmd, db);
            case "delete": return Delete(cmd, db);
            default:
                throw new MongoError(59, "CommandNotFound", $"no such command: '{name}'");
        }
    }

    private static int? BatchSize(BsonDocument cmd, string? field = null)
    {
        if (field is not null) return cmd.TryGetValue(field, out var b) ? b.ToInt32() : null;
        if (cmd.TryGetValue("cursor", out var c) && c is BsonDocument cd && cd.TryGetValue("batchSize", out var cb)) return cb.ToInt32();
        return cmd.TryGetValue("batchSize", out var fb) ? fb.ToInt32() : null;
    }

    private static Dictionary<string, BsonValue>? Let(BsonDocument cmd) =>
        cmd.TryGetValue("let", out var l) ? l.AsBsonDocument.ToDictionary(e => e.Name, e => e.Value) : null;

    private IEnumerable<BsonDocument> Match(string db, string coll, BsonDocument? filter) =>
        (_store.Get(db, coll)?.Docs ?? []).Where(d => Query.Matches(d, filter));

    private BsonDocument Find(BsonDocument cmd, string db)
    {
        string name = cmd[0].AsString;
        var docs = Match(db, name, cmd.GetValue("filter", BsonNull.Value) as BsonDocument).ToList();
        if (cmd.TryGetValue("sort", out var sort) && sort is BsonDocument sd) docs = Pipeline.Sort(docs, sd);
        if (cmd.TryGetValue("skip", out var skip)) docs = docs.Skip(skip.ToInt32()).ToList();
        long limit = cmd.GetValue("limit", 0).ToInt64();
        bool single = cmd.GetValue("singleBatch", false).ToBoolean() || limit < 0;
        if (limit != 0) docs = docs.Take((int)Math.Abs(limit)).ToList();
        if (cmd.TryGetValue("projection", out var proj) && proj is BsonDocument { ElementCount: > 0 } pd)
            docs = docs.Select(d => Pipeline.Project(d, pd)).ToList();
        return _store.CursorReply($"{db}.{name}", docs, BatchSize(cmd), single);
    }

    private static BsonDocument WriteReply(int n, List<BsonDocument> errors, BsonDocument? extra = null)
    {
        var r = extra ?? [];
        r.InsertAt(0, new BsonElement("n", n));
        if (errors.Count > 0) r["writeErrors"] = new BsonArray(errors);
        return Ok(r);
    }

    private static BsonDocument WriteError(int index, MongoError e) =>
        new() { { "index", index }, { "code", e.Code }, { "codeName", e.CodeName }, { "errmsg", e.Message } };

    private BsonDocument Insert(BsonDocument cmd, string db)
    {
        var coll = _store.GetOrCreate(db, cmd[0].AsString, out _);
        bool ordered = cmd.GetValue("ordered", true).ToBoolean();
        var docs = cmd["documents"].AsBsonArray;
        var errors = new List<BsonDocument>();
        int n = 0;
        for (int i = 0; i < docs.Count; i++)
        {
            var doc = docs[i].AsBsonDocument;
            if (!doc.Contains("_id")) doc.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            try { coll.CheckUnique(doc); coll.Docs.Add(doc); n++; }
            catch (MongoError e) { errors.Add(WriteError(i, e)); if (ordered) break; }
        }
        return WriteReply(n, errors);
    }

    /// <summary>
    /// Replacement updates (what the repositories' ReplaceOne sends): the first matching document is
    /// replaced, keeping its _id. Update operators and upserts are refused.
    /// </summary>
    private BsonDocument UpdateCommand(BsonDocument cmd, string db)
    {
        var coll = _store.GetOrCreate(db, cmd[0].AsString, out _);
        bool ordered = cmd.GetValue("ordered", true).ToBoolean();
        var statements = cmd["updates"].AsBsonArray;
        var errors = new List<BsonDocument>();
        int n = 0, modified = 0;
        for (int i = 0; i < statements.Count; i++)
        {
            var s = statements[i].AsBsonDocument;
            try
            {
                if (s["u"] is not BsonDocument u || (u.ElementCount > 0 && u.GetElement(0).Name.StartsWith('$')) || s.GetValue("upsert", false).ToBoolean())
                    throw new MongoError(9, "FailedToParse", "only replacement updates are supported by the stand-in");
                var target = coll.Docs.FirstOrDefault(d => Query.Matches(d, s["q"].AsBsonDocument));
                if (target is null) continue;
                var replacement = new BsonDocument("_id", target["_id"]);
                foreach (var e in u) replacement[e.Name] = e.Value.DeepClone();
                if (!Values.Equal(replacement["_id"], target["_id"]))
                    throw new MongoError(66, "ImmutableField", "Performing an update on the path '_id' would modify the immutable field '_id'");
                coll.CheckUnique(replacement, target);
                n++;
                if (!replacement.Equals(target)) { coll.Docs[coll.Docs.IndexOf(target)] = replacement; modified++; }
            }
            catch (MongoError e) { errors.Add(WriteError(i, e)); if (ordered) break; }
        }
        return WriteReply(n, errors, new BsonDocument("nModified", modified));
    }

    private BsonDocument Delete(BsonDocument cmd, string db)
    {
        var coll = _store.Get(db, cmd[0].AsString);
        int n = 0;
        foreach (var s in cmd["deletes"].AsBsonArray.Select(x => x.AsBsonDocument))
        {
            if (coll is null) break;
            var targets = coll.Docs.Where(d => Query.Matches(d, s["q"].AsBsonDocument));
            // Any limit other than 1 deletes every match here, whereas a real server accepts only
            // 0 or 1.
            if (s.GetValue("limit", 0).ToInt32() == 1) targets = targets.Take(1);
            var set = targets.ToHashSet(ReferenceEqualityComparer.Instance);
            n += coll.Docs.RemoveAll(d => set.Contains(d));
        }
        return WriteReply(n, []);
    }

    private BsonDocument CreateIndexes(BsonDocument cmd, string db)
    {
        var coll = _store.GetOrCreate(db, cmd[0].AsString, out bool created);
        int before = coll.Indexes.Count;
        foreach (var spec in cmd["indexes"].AsBsonArray.Select(x => x.AsBsonDocument))
        {
            // Only the key of a same-named index is compared, so other differing options, or an
            // equal key under another name, are accepted here, where a real server reports a
            // conflict.
            var existing = coll.Indexes.FirstOrDefault(i => i["name"] == spec["name"]);
            if (existing is not null)
            {
                if (!Values.Equal(existing["key"], spec["key"]))
                    throw new MongoError(86, "IndexKeySpecsConflict", $"An existing index has the same name as the requested index: {spec["name"]}");
                continue;
            }
            var index = new BsonDocument("v", 2).AddRange(spec);
            if (index.GetValue("unique", false).ToBoolean())
                for (int i = 0; i < coll.Docs.Count; i++)
                    if (Collection.DuplicateOf(index, coll.Docs[i], coll.Docs.Take(i)) is { } key) throw coll.DuplicateKey(index, key);
            coll.Indexes.Add(index);
        }
        return Ok(new BsonDocument
        {
            { "createdCollectionAutomatically", created }, { "numIndexesBefore", before }, { "numIndexesAfter", coll.Indexes.Count },
        });
    }
}
