/*
 * Turns texts into float-array embeddings: on each call it asks SemanticKernelFactory for a
 * provider-specific service and sends all texts in one request. The single-text overload wraps its
 * text in a one-item list and takes the first vector.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel;
using Microsoft.SemanticKernel.Embeddings;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services;

internal class EmbeddingGenerator(SemanticKernelFactory semanticKernelFactory) : IEmbeddingGenerator
{
    private readonly SemanticKernelFactory _semanticKernelFactory = semanticKernelFactory;

    public async Task<float[]> GenerateEmbeddings(string text, AIEmbeddingProvider provider, string apiKey, string modelName, string endpoint, CancellationToken cancellationToken = default)
    {
        return (await GenerateEmbeddings([text], provider, apiKey, modelName, endpoint, cancellationToken))!.FirstOrDefault()!.ToArray();
    }

    public async Task<IEnumerable<float[]>?> GenerateEmbeddings(List<string> texts, AIEmbeddingProvider provider, string apiKey, string modelName, string endpoint, CancellationToken cancellationToken = default)
    {
        // A null or empty list returns null rather than an empty sequence, and the single-text
        // overload always sends exactly one item.
        if (texts == null || texts.Count == 0)
            return null;

        var textEmbeddingGenerationService = _semanticKernelFactory.GetEmbeddingService(provider, apiKey, modelName, endpoint);

        var embeddings = await textEmbeddingGenerationService.GenerateEmbeddingsAsync(texts, null, cancellationToken);

        // ToArray copies each ReadOnlyMemory vector into a new array.
        return embeddings
            .Select(e => e.ToArray())
            .ToList();
    }
}
