/*
 * Adapts an Ollama embedding server to ITextEmbeddingGenerationService by storing the model name
 * and endpoint and handing each request to a connector created on the spot.
 */
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Connectors.Ollama;
using Microsoft.SemanticKernel.Embeddings;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Embedding;

internal class OllamaTextEmbeddingGeneration(
    string modelName,
    string endpoint) : ITextEmbeddingGenerationService
{
    private readonly string _modelName = modelName;
    private readonly string _endpoint = endpoint;


    public IReadOnlyDictionary<string, object?> Attributes => new Dictionary<string, object?>
    {
        { "ModelName", _modelName },
        { "Provider", "Ollama" }
    };

    public async Task<IList<ReadOnlyMemory<float>>> GenerateEmbeddingsAsync(
        IList<string> data,
        Microsoft.SemanticKernel.Kernel? kernel = null,
        CancellationToken cancellationToken = default)
    {
        // Each call builds its own kernel with the Ollama connector at _endpoint. new Uri throws
        // if the stored endpoint is not an absolute URI, and the caller's kernel is not used.
        var builder = Microsoft.SemanticKernel.Kernel.CreateBuilder();
        builder.AddOllamaTextEmbeddingGeneration(_modelName, endpoint: new Uri(_endpoint));
        var sKernel = builder.Build();
        var textEmbeddingGenerationService = sKernel.GetRequiredService<ITextEmbeddingGenerationService>();

        // The connector's result is returned as is, with only the cancellation token passed
        // through.
        return await textEmbeddingGenerationService.GenerateEmbeddingsAsync(
            data,
            kernel: null,
            cancellationToken: cancellationToken);
    }
}
