namespace SeldeLia.DevKit.AIChatBot.Domain.Vectors;

/// <summary>
/// Chunks live in named collections; every operation takes the collection name as its first
/// argument.
/// </summary>
public interface IChunkRepository
{
    /// <summary>
    /// Remove chunks with given document id
    /// </summary>
    /// <param name="collectionName"></param>
    /// <param name="documentId"></param>
    /// <param name="cancellationToken"></param>
    Task RemoveChunkByDocumentId(string collectionName, string documentId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Add a chunk with payload and vector
    /// </summary>
    /// <param name="collectionName"></param>
    /// <param name="vectorSize"></param>
    /// <param name="distanceMetric"></param>
    /// <param name="chunk"></param>
    /// <param name="cancellationToken"></param>
    Task AddChunkToCollection(
        string collectionName,
        int vectorSize,
        Embeddings.DistanceMetric distanceMetric,
        Chunk chunk,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Remove a collection
    /// </summary>
    /// <param name="collectionName"></param>
    /// <param name="cancellationToken"></param>
    Task RemoveCollection(
        string collectionName,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Searches the specified embedding id.
    /// </summary>
    /// <param name="collectionName"></param>
    /// <param name="embeddingId"></param>
    /// <param name="vector"></param>
    /// <param name="topK">number of records to retrieve</param>
    /// <param name="cancellationToken"></param>
    /// <returns>List of retrieved chunks</returns>
    Task<IEnumerable<RetrievedChunk>> SearchChunks(
        string collectionName,
        string embeddingId,
        float[] vector,
        int topK,
        CancellationToken cancellationToken = default);
}
