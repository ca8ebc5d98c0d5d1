/*
 * Stores text chunks and their embeddings as points in Qdrant collections, searches them by vector
 * similarity, and deletes them by document or by whole collection. Adding a chunk creates its
 * collection on first use, along with text payload indexes on DocumentId and EmbeddingId, which
 * the filtered search and delete later match on. A search is limited to one EmbeddingId and
 * returns only each hit's Text and score. Search and both removals return without touching the
 * server further when the collection does not exist.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Vectors;
using Qdrant.Client;
using Qdrant.Client.Grpc;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;

internal class ChunkRepository : IChunkRepository
{
	/// <summary>
	/// One client is built from settings in the constructor and shared by every call.
	/// </summary>
	private readonly QdrantClient _client;

	public ChunkRepository(AIChatBotSettings settings)
	{
		var qdrantSettings = settings.QdrantDB;
		_client = new QdrantClient(
			host: qdrantSettings.Host,
			port: qdrantSettings.Port,
			https: qdrantSettings.Https,
			apiKey: qdrantSettings.ApiKey);
	}

	public async Task AddChunkToCollection(string collectionName, int vectorSize, DistanceMetric distanceMetric, Chunk chunk, CancellationToken cancellationToken = default)
	{
		// Chunks without an embedding are skipped silently, before any collection is created for
		// them.
		if (chunk == null || chunk.Embedding == null || chunk.Embedding.Length == 0)
		{
			return;
		}

		await EnsureCollectionIsCreated(collectionName, vectorSize, distanceMetric, cancellationToken);

		// The point id is the chunk's Id, so adding the same chunk again overwrites its point
		// rather than storing a duplicate.
		var pointId = new PointId { Uuid = chunk.Id.ToString() };
		var vector = new Vector();
		vector.Data.Add(chunk.Embedding);
		var payload = new Dictionary<string, Value>
		{
			["DocumentId"] = new Value { StringValue = chunk.DocumentId },
			["DocumentTitle"] = new Value { StringValue = chunk.DocumentTitle },
			["EmbeddingId"] = new Value { StringValue = chunk.EmbeddingId },
			["Index"] = new Value { IntegerValue = chunk.Index },
			["Text"] = new Value { StringValue = chunk.Text }
		};

		List<PointStruct> points = [
			new PointStruct {
				Id = pointId,
				Vectors = new Vectors { Vector = vector },
				Payload = { payload }
			}
		];

		// With wait set to true, the call returns only after the server has applied the write.
		await _client.UpsertAsync(collectionName, points, wait: true, cancellationToken: cancellationToken);
	}

	public async Task<IEnumerable<RetrievedChunk>> SearchChunks(string collectionName, string embeddingId, float[] vector, int topK, CancellationToken cancellationToken = default)
	{
		// A missing vector or a missing collection yields an empty result instead of an error.
		if (vector == null || vector.Length == 0)
		{
			return [];
		}

		var collectionExists = await _client.CollectionExistsAsync(collectionName, cancellationToken);
		if (!collectionExists)
		{
			return [];
		}

		var filter = new Filter();
		filter.Must.Add(new Condition
		{
			Field = new FieldCondition
			{
				Key = "EmbeddingId",
				Match = new Match { Text = embeddingId }
			}
		});

		// Only the Text field is requested, which is the one payload value read back into each
		// RetrievedChunk.
		var withPayload = new WithPayloadSelector();
		withPayload.Include = new PayloadIncludeSelector();
		withPayload.Include.Fields.Add("Text");

		// Arguments in order are the query vector, the filter, no search params, a limit of topK,
		// an offset of 0 and the payload selector, with the remaining options left unset.
		var result = await _client.SearchAsync(
			collectionName,
			vector,
			filter,
			null,
			(uint)topK,
			0,
			withPayload,
			null,
			null,
			null,
			null,
			null,
			null,
			null,
			cancellationToken
		);

		return result.Select(point => new RetrievedChunk(point.Payload["Text"].StringValue, point.Score));
	}

	public async Task RemoveChunkByDocumentId(string collectionName, string documentId, CancellationToken cancellationToken = default)
	{
		// This check runs before any server call, so a blank id fails fast even when the
		// collection is absent.
		if (string.IsNullOrEmpty(documentId))
		{
			throw new ArgumentException("DocumentId cannot be null or empty", nameof(documentId));
		}
		var collectionExists = await _client.CollectionExistsAsync(collectionName, cancellationToken);
		if (!collectionExists)
		{
			return;
		}

		var filter = new Filter();
		filter.Must.Add(new Condition
		{
			Field = new FieldCondition
			{
				Key = "DocumentId",
				Match = new Match { Text = documentId }
			}
		});

		// Deletes every point whose DocumentId matches, which removes all chunks stored for that
		// document.
		await _client.DeleteAsync(collectionName, filter, wait: true, cancellationToken: cancellationToken);
	}

	public async Task RemoveCollection(string collectionName, CancellationToken cancellationToken = default)
	{
		var collectionExists = await _client.CollectionExistsAsync(collectionName, cancellationToken);
		if (!collectionExists)
		{
			return;
		}
		await _client.DeleteCollectionAsync(collectionName, cancellationToken: cancellationToken);
	}

	/// <summary>
	/// New collections get one shard, one replica and in-memory payload, sized to vectorSize with
	/// the chosen distance.
	/// </summary>
	private async Task EnsureCollectionIsCreated(string collectionName, int vectorSize, DistanceMetric distanceMetric, CancellationToken cancellationToken = default)
	{
		var collectionExists = await _client.CollectionExistsAsync(collectionName, cancellationToken);
		if (collectionExists)
		{
			return;
		}

		await _client.CreateCollectionAsync(
			collectionName,
			new VectorParams
			{
				Size = (ulong)vectorSize,
				Distance = GetDistance(distanceMetric)
			},
			shardNumber: 1,
			replicationFactor: 1,
			writeConsistencyFactor: 1,
			onDiskPayload: false,
			cancellationToken: cancellationToken
		);

		// These indexes back the DocumentId filter in deletion and the EmbeddingId filter in
		// search.
		await _client.CreatePayloadIndexAsync(collectionName, "DocumentId", schemaType: PayloadSchemaType.Text, wait: true, cancellationToken: cancellationToken);
		await _client.CreatePayloadIndexAsync(collectionName, "EmbeddingId", schemaType: PayloadSchemaType.Text, wait: true, cancellationToken: cancellationToken);
	}

	private Distance GetDistance(DistanceMetric distanceMetric)
	{
		// An unmapped metric throws before CreateCollectionAsync runs, so no collection is created
		// for it.
		return distanceMetric switch
		{
			DistanceMetric.Cosine => Distance.Cosine,
			DistanceMetric.Euclidean => Distance.Euclid,
			DistanceMetric.DotProduct => Distance.Dot,
			_ => throw new ArgumentOutOfRangeException(nameof(distanceMetric), distanceMetric, null)
		};
	}
}
