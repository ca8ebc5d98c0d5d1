/*
 * Produces float vectors from text, either for one string or for a list. Every call supplies its
 * own provider, key, model name and endpoint.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public interface IEmbeddingGenerator
{
    Task<float[]> GenerateEmbeddings(string text, AIEmbeddingProvider provider, string apiKey, string modelName, string endpoint, CancellationToken cancellationToken = default);

    Task<IEnumerable<float[]>> GenerateEmbeddings(List<string> texts, AIEmbeddingProvider provider, string apiKey, string modelName, string endpoint, CancellationToken cancellationToken = default);
}
