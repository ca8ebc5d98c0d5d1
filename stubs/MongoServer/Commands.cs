// Stand-in for a MongoDB server: command dispatch (handshake, CRUD, aggregate, cursors, indexes, collections).
using MongoDB.Bson;

namespace MongoServer;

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
                return Ok(new BsonDocument
                {
                    { "helloOk", true }, { "ismaster", true }, { "isWritablePrimary", true },
                    { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "maxMessageSizeBytes", 48_000_000 }, { "maxWriteBatchSize", 100_000 },
                    { "localTime", new BsonDateTime(DateTime.UtcNow) }, { "logicalSessionTimeoutMinutes", 30 },
                    { "connectionId", connectionId }, { "minWireVersion", 0 }, { "maxWireVersion", 21 }, { "readOnly", false },
                });
            case "ping": case "endSessions": case "killSessions": case "killAllSessions": case "refreshSessions":
            case "abortTransaction": case "commitTransaction": case "getLastError": case "resetError":
                return Ok();
            case "buildInfo": case "buildinfo":
                return Ok(new BsonDocument
                {
                    { "version", "7.0.0" }, { "versionArray", new BsonArray { 7, 0, 0, 0 } }, { "gitVersion", "stand-in" },
                    { "modules", new BsonArray() }, { "bits", 64 }, { "maxBsonObjectSize", 16 * 1024 * 1024 }, { "storageEngines", new BsonArray { "inMemory" } },
                });
            case "getParameter":
                return Ok(new BsonDocument("featureCompatibilityVersion", new BsonDocument("version", "7.0")));
            case "whatsmyuri": return Ok(new BsonDocument("you", "127.0.0.1"));
            case "connectionStatus":
                return Ok(new BsonDocument("authInfo", new BsonDocument { { "authenticatedUsers", new BsonArray() }, { "authenticatedUserRoles", new BsonArray() } }));
            case "listDatabases":
                return Ok(new BsonDocument
                {
                    { "databases", new BsonArray(_store.Databases.Select(d => new BsonDocument { { "name", d }, { "sizeOnDisk", 0L }, { "empty", false } })) },
                    { "totalSize", 0L },
                });
            case "dropDatabase": _store.DropDatabase(db); return Ok(new BsonDocument("dropped", db));
            case "create":
                _store.GetOrCreate(db, arg.AsString, out bool created);
                return created ? Ok() : throw new MongoError(48, "NamespaceExists", $"Collection {db}.{arg.AsString} already exists.");
            case "drop":
                _store.Drop(db, arg.AsString);
                return Ok(new BsonDocument("ns", $"{db}.{arg.AsString}"));
            case "listCollections":
            {
                var infos = _store.Collections(db).Select(c => new BsonDocument
                {
                    { "name", c.Name }, { "type", "collection" }, { "options", new BsonDocument() },
                    { "info", new BsonDocument("readOnly", false) }, { "idIndex", c.Coll.Indexes[0] },
                }).Where(d => Query.Matches(d, cmd.GetValue("filter", new BsonDocument()).AsBsonDocument)).ToList();
                return _store.CursorReply($"{db}.$cmd.listCollections", infos, BatchSize(cmd));
            }
            case "listIndexes":
            {
                var coll = _store.Get(db, arg.AsString) ?? throw new MongoError(26, "NamespaceNotFound", $"ns does not exist: {db}.{arg.AsString}");
                return _store.CursorReply(coll.Ns, coll.Indexes.ToList(), BatchSize(cmd));
            }
            case "createIndexes": return CreateIndexes(cmd, db);
            case "dropIndexes": case "deleteIndexes":
            {
                var coll = _store.Get(db, arg.AsString) ?? throw new MongoError(26, "NamespaceNotFound", $"ns not found {db}.{arg.AsString}");
                int before = coll.Indexes.Count;
                var which = cmd["index"];
                coll.Indexes.RemoveAll(i => i["name"] != "_id_" && (which == "*" || i["name"] == which || Values.Equal(i["key"], which)
                    || (which is BsonArray names && names.Contains(i["name"]))));
                return Ok(new BsonDocument("nIndexesWas", before));
            }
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
            case "count":
            {
                var docs = Match(db, arg.AsString, cmd.GetValue("query", BsonNull.Value) as BsonDocument).Skip(cmd.GetValue("skip", 0).ToInt32());
                long limit = cmd.GetValue("limit", 0).ToInt64();
                return Ok(new BsonDocument("n", (limit != 0 ? docs.Take((int)Math.Abs(limit)) : docs).Count()));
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
            case "findAndModify": case "findandmodify": return FindAndModify(cmd, db);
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

    private BsonDocument UpdateCommand(BsonDocument cmd, string db)
    {
        var coll = _store.GetOrCreate(db, cmd[0].AsString, out _);
        bool ordered = cmd.GetValue("ordered", true).ToBoolean();
        var statements = cmd["updates"].AsBsonArray;
        var errors = new List<BsonDocument>();
        var upserted = new BsonArray();
        int n = 0, modified = 0;
        for (int i = 0; i < statements.Count; i++)
        {
            var s = statements[i].AsBsonDocument;
            try
            {
                var (matched, changed, upsertedId) = UpdateOne(coll, s["q"].AsBsonDocument, s["u"],
                    s.GetValue("multi", false).ToBoolean(), s.GetValue("upsert", false).ToBoolean(), null, out _, out _);
                n += matched; modified += changed;
                if (upsertedId is not null) { n++; upserted.Add(new BsonDocument { { "index", i }, { "_id", upsertedId } }); }
            }
            catch (MongoError e) { errors.Add(WriteError(i, e)); if (ordered) break; }
        }
        var extra = new BsonDocument("nModified", modified);
        if (upserted.Count > 0) extra["upserted"] = upserted;
        return WriteReply(n, errors, extra);
    }

    /// <summary>Applies one update statement; returns matched and modified counts and the _id of an upserted document.</summary>
    private static (int Matched, int Modified, BsonValue? UpsertedId) UpdateOne(Collection coll, BsonDocument q, BsonValue u, bool multi, bool upsert,
        BsonDocument? sort, out BsonDocument? before, out BsonDocument? after)
    {
        before = after = null;
        if (u is BsonDocument ud && !Update.IsOperatorUpdate(ud) && multi)
            throw new MongoError(9, "FailedToParse", "multi update is not supported for replacement-style update");
        var targets = coll.Docs.Where(d => Query.Matches(d, q)).ToList();
        if (sort is not null) targets = Pipeline.Sort(targets, sort);
        if (!multi) targets = targets.Take(1).ToList();
        if (targets.Count == 0)
        {
            if (!upsert) return (0, 0, null);
            var querySeed = Update.Seed(q);
            var seed = Update.IsOperatorUpdate(u) || u is BsonArray ? querySeed : new BsonDocument();
            if (!seed.Contains("_id") && querySeed.TryGetValue("_id", out var qid)) seed["_id"] = qid;
            var doc = Update.Apply(seed, u, true);
            if (!doc.Contains("_id")) doc.InsertAt(0, new BsonElement("_id", ObjectId.GenerateNewId()));
            coll.CheckUnique(doc);
            coll.Docs.Add(doc);
            after = doc;
            return (0, 0, doc["_id"]);
        }
        int modified = 0;
        foreach (var doc in targets)
        {
            var updated = Update.Apply(doc, u, false);
            coll.CheckUnique(updated, doc);
            if (!updated.Equals(doc)) { coll.Docs[coll.Docs.IndexOf(doc)] = updated; modified++; }
            before = doc; after = updated;
        }
        return (targets.Count, modified, null);
    }

    private BsonDocument Delete(BsonDocument cmd, string db)
    {
        var coll = _store.Get(db, cmd[0].AsString);
        int n = 0;
        foreach (var s in cmd["deletes"].AsBsonArray.Select(x => x.AsBsonDocument))
        {
            if (coll is null) break;
            var targets = coll.Docs.Where(d => Query.Matches(d, s["q"].AsBsonDocument));
            if (s.GetValue("limit", 0).ToInt32() == 1) targets = targets.Take(1);
            var set = targets.ToHashSet(ReferenceEqualityComparer.Instance);
            n += coll.Docs.RemoveAll(d => set.Contains(d));
        }
        return WriteReply(n, []);
    }

    private BsonDocument FindAndModify(BsonDocument cmd, string db)
    {
        var coll = _store.GetOrCreate(db, cmd[0].AsString, out _);
        var q = cmd.GetValue("query", new BsonDocument()).AsBsonDocument;
        var sort = cmd.GetValue("sort", BsonNull.Value) as BsonDocument;
        var last = new BsonDocument();
        BsonValue value = BsonNull.Value;
        if (cmd.GetValue("remove", false).ToBoolean())
        {
            var targets = coll.Docs.Where(d => Query.Matches(d, q)).ToList();
            if (sort is not null) targets = Pipeline.Sort(targets, sort);
            var doc = targets.FirstOrDefault();
            if (doc is not null) { coll.Docs.Remove(doc); value = doc; }
            last["n"] = doc is null ? 0 : 1;
        }
        else
        {
            var (matched, _, upsertedId) = UpdateOne(coll, q, cmd["update"], false, cmd.GetValue("upsert", false).ToBoolean(), sort, out var before, out var after);
            last["n"] = upsertedId is null ? matched : 1;
            last["updatedExisting"] = matched > 0;
            if (upsertedId is not null) last["upserted"] = upsertedId;
            value = (cmd.GetValue("new", false).ToBoolean() ? after : before) ?? (BsonValue)BsonNull.Value;
        }
        if (value is BsonDocument vd && cmd.TryGetValue("fields", out var f) && f is BsonDocument { ElementCount: > 0 } fd) value = Pipeline.Project(vd, fd);
        return Ok(new BsonDocument { { "lastErrorObject", last }, { "value", value } });
    }

    private BsonDocument CreateIndexes(BsonDocument cmd, string db)
    {
        var coll = _store.GetOrCreate(db, cmd[0].AsString, out bool created);
        int before = coll.Indexes.Count;
        foreach (var spec in cmd["indexes"].AsBsonArray.Select(x => x.AsBsonDocument))
        {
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
