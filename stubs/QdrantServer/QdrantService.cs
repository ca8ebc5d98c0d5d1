// Stand-in for a Qdrant server: in-memory collections and the gRPC handlers that ChunkRepository's
// Qdrant.Client calls reach (collection exists/create/delete, payload index, upsert, search, delete points).
using Match = Qdrant.Client.Grpc.Match;
using Regex = System.Text.RegularExpressions.Regex;
using Grpc.Core;
using Qdrant.Client.Grpc;

namespace QdrantServer;

internal sealed class QdrantService
{
	private sealed record StoredPoint(PointId Id, float[] Vector, IReadOnlyDictionary<string, Value> Payload, ulong Version);

	private sealed class Collection(ulong size, Distance distance)
	{
		public ulong Size { get; } = size;
		public Distance Distance { get; } = distance;
		public Dictionary<string, StoredPoint> Points { get; } = [];
		public Dictionary<string, FieldType> Indexes { get; } = [];
	}

	private readonly Lock _lock = new();
	private readonly Dictionary<string, Collection> _collections = [];
	private ulong _operationId;

	public CollectionExistsResponse CollectionExists(CollectionExistsRequest r)
	{
		lock (_lock) return new() { Result = new() { Exists = _collections.ContainsKey(r.CollectionName) } };
	}

	public CollectionOperationResponse Create(CreateCollection r)
	{
		var p = r.VectorsConfig?.Params ?? throw Invalid("Only a single unnamed dense vector config (VectorParams) is supported");
		if (string.IsNullOrEmpty(r.CollectionName)) throw Invalid("Collection name must not be empty");
		if (p.Size == 0) throw Invalid("Vector size must be greater than 0");
		if (p.Distance is not (Distance.Cosine or Distance.Dot or Distance.Euclid)) throw Invalid($"Unsupported distance {p.Distance}");
		lock (_lock)
		{
			if (!_collections.TryAdd(r.CollectionName, new Collection(p.Size, p.Distance)))
				throw Invalid($"Collection `{r.CollectionName}` already exists!");
		}
		return new() { Result = true };
	}

	public CollectionOperationResponse Delete(DeleteCollection r)
	{
		lock (_lock) return new() { Result = _collections.Remove(r.CollectionName) };
	}

	public PointsOperationResponse CreateFieldIndex(CreateFieldIndexCollection r)
	{
		lock (_lock)
		{
			Get(r.CollectionName).Indexes[r.FieldName] = r.FieldType;
			return Done(r.Wait);
		}
	}

	public PointsOperationResponse Upsert(UpsertPoints r)
	{
		lock (_lock)
		{
			var c = Get(r.CollectionName);
			// Validate every point first so that a bad one leaves the collection unchanged.
			var points = r.Points.Select(p => (Key: IdKey(p.Id), p, Vector: CheckSize(c, VectorOf(p.Vectors)))).ToList();
			var version = ++_operationId;
			foreach (var (key, p, vector) in points)
				c.Points[key] = new StoredPoint(Normalize(p.Id), vector, new Dictionary<string, Value>(p.Payload), version);
			// The points are already stored when this reply goes out, even with Wait false. Qdrant
			// answers Acknowledged there before it applies the update, so a search right after may
			// not see it.
			return Result(r.Wait, version);
		}
	}

	public SearchResponse Search(SearchPoints r)
	{
		lock (_lock)
		{
			var c = Get(r.CollectionName);
			if (!string.IsNullOrEmpty(r.VectorName)) throw Invalid($"Not existing vector name error: {r.VectorName}");
			if (r.Limit == 0) throw Invalid("Validation error: limit must be 1 or larger");
			var query = CheckSize(c, r.Vector.ToArray());
			var isDistance = c.Distance == Distance.Euclid; // smaller is better
			// ScoreThreshold and WithVectors in the request are ignored here. Qdrant drops hits
			// that score past the threshold and returns stored vectors when asked; this stub does
			// neither.
			var scored = c.Points.Values.Where(p => Matches(r.Filter, p, c)).Select(p => (Point: p, Score: Score(c.Distance, query, p.Vector)));
			scored = isDistance ? scored.OrderBy(s => s.Score) : scored.OrderByDescending(s => s.Score);
			var response = new SearchResponse();
			foreach (var (p, score) in scored.Skip((int)Math.Min(r.Offset, int.MaxValue)).Take((int)Math.Min(r.Limit, int.MaxValue)))
			{
				var point = new ScoredPoint { Id = p.Id, Score = score, Version = p.Version };
				foreach (var kv in p.Payload.Where(kv => Selected(r.WithPayload, kv.Key)))
					point.Payload.Add(kv.Key, kv.Value);
				response.Result.Add(point);
			}
			return response;
		}
	}

	public PointsOperationResponse Delete(DeletePoints r)
	{
		lock (_lock)
		{
			var c = Get(r.CollectionName);
			var filter = r.Points?.Filter ?? throw Invalid("A points filter is required by the stand-in");
			var keys = c.Points.Where(kv => Matches(filter, kv.Value, c)).Select(kv => kv.Key).ToList();
			foreach (var key in keys) c.Points.Remove(key);
			return Result(r.Wait, ++_operationId);
		}
	}

	private Collection Get(string name) =>
		_collections.TryGetValue(name, out var c) ? c
			: throw new RpcException(new Status(StatusCode.NotFound, $"Not found: Collection `{name}` doesn't exist!"));

	private PointsOperationResponse Done(bool wait) => Result(wait, ++_operationId);

	private static PointsOperationResponse Result(bool wait, ulong operationId) => new()
	{
		Result = new() { OperationId = operationId, Status = wait ? UpdateStatus.Completed : UpdateStatus.Acknowledged },
	};

	private static RpcException Invalid(string message) => new(new Status(StatusCode.InvalidArgument, "Wrong input: " + message));

	private static string IdKey(PointId? id) => id?.PointIdOptionsCase switch
	{
		PointId.PointIdOptionsOneofCase.Num => "n" + id.Num,
		PointId.PointIdOptionsOneofCase.Uuid when Guid.TryParse(id.Uuid, out var g) => "u" + g.ToString(),
		_ => throw Invalid($"Unable to parse point id: {id}"),
	};

	private static PointId Normalize(PointId id) =>
		id.PointIdOptionsCase == PointId.PointIdOptionsOneofCase.Num ? new() { Num = id.Num } : new() { Uuid = Guid.Parse(id.Uuid).ToString() };

	private static float[] VectorOf(Vectors? v)
	{
		var vector = v?.Vector ?? throw Invalid("Only a single unnamed dense vector is supported");
#pragma warning disable CS0612 // Vector.Data is what ChunkRepository (and older clients) send
		return (vector.Dense?.Data ?? vector.Data).ToArray();
#pragma warning restore CS0612
	}

	private static float[] CheckSize(Collection c, float[] v) =>
		(ulong)v.Length == c.Size ? v : throw Invalid($"Vector dimension error: expected dim: {c.Size}, got {v.Length}");

	private static float Score(Distance distance, float[] a, float[] b)
	{
		double dot = 0, na = 0, nb = 0, squares = 0;
		for (var i = 0; i < a.Length; i++)
		{
			dot += a[i] * (double)b[i];
			na += a[i] * (double)a[i];
			nb += b[i] * (double)b[i];
			squares += (a[i] - (double)b[i]) * (a[i] - (double)b[i]);
		}
		return (float)(distance switch
		{
			Distance.Cosine => na == 0 || nb == 0 ? 0 : dot / Math.Sqrt(na * nb),
			Distance.Dot => dot,
			_ => Math.Sqrt(squares),
		});
	}

	/// <summary>
	/// An Exclude selector falls to the default case and returns no payload, whereas Qdrant returns
	/// every field except the excluded ones.
	/// </summary>
	private static bool Selected(WithPayloadSelector? s, string key) => s?.SelectorOptionsCase switch
	{
		WithPayloadSelector.SelectorOptionsOneofCase.Enable => s.Enable,
		WithPayloadSelector.SelectorOptionsOneofCase.Include => s.Include.Fields.Contains(key),
		_ => false, // Qdrant's search returns no payload unless asked
	};

	private static bool Matches(Filter? f, StoredPoint p, Collection c) => f is null
		|| (f.MustNot.Count == 0 && f.Should.Count == 0 ? f.Must.All(x => Check(x, p, c))
			: throw Invalid("Only `must` filters are supported by the stand-in"));

	private static bool Check(Condition condition, StoredPoint p, Collection c) =>
		condition.ConditionOneOfCase == Condition.ConditionOneOfOneofCase.Field ? CheckField(condition.Field, p, c)
			: throw Invalid($"Condition {condition.ConditionOneOfCase} is not supported by the stand-in");

	private static bool CheckField(FieldCondition f, StoredPoint p, Collection c)
	{
		var match = f.Match ?? throw Invalid($"Only match conditions are supported by the stand-in (field {f.Key})");
		// The key is looked up only as a top-level payload name. Qdrant follows dotted keys such
		// as meta.source into nested objects, so such a filter matches nothing here.
		if (!p.Payload.TryGetValue(f.Key, out var value)) return false;
		// A list payload value matches when any of its elements does, as in Qdrant.
		var values = value.KindCase == Value.KindOneofCase.ListValue ? value.ListValue.Values : [value];
		var textIndexed = c.Indexes.TryGetValue(f.Key, out var type) && type == FieldType.Text;
		return values.Any(v => MatchValue(match, v, textIndexed));
	}

	private static bool MatchValue(Match m, Value v, bool textIndexed) => m.MatchValueCase switch
	{
		// With a full-text index Qdrant matches when every query token is among the value's tokens
		// (word tokenizer, lower-cased); without one it is a plain substring match.
		Match.MatchValueOneofCase.Text => v.KindCase == Value.KindOneofCase.StringValue
			&& (textIndexed ? Tokens(m.Text).IsSubsetOf(Tokens(v.StringValue)) : v.StringValue.Contains(m.Text, StringComparison.Ordinal)),
		_ => throw Invalid($"Match {m.MatchValueCase} is not supported by the stand-in"),
	};

	private static HashSet<string> Tokens(string text) =>
		Regex.Matches(text.ToLowerInvariant(), @"[\p{L}\p{N}]+").Select(t => t.Value).ToHashSet();
}
