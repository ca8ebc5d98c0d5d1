#pragma warning disable SKEXP0070
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Connectors.HuggingFace;
using Microsoft.SemanticKernel.Embeddings;


namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Embedding;

internal class HuggingFaceTextEmbeddingGeneration(
    string modelId,
    string apiKey,
    string endpoint) : ITextEmbeddingGenerationService
{
    private readonly string _modelId = modelId;
    private readonly string _apiKey = apiKey;
    private readonly string _endpoint = endpoint;


    /// <summary>
    /// A new dictionary reporting model id and provider is built on every read.
    /// </summary>
    public IReadOnlyDictionary<string, object?> Attributes => new Dictionary<string, object?>
    {
        { "ModelId", _modelId },
        { "Provider", "HuggingFace" }
    };

    public async Task<IList<ReadOnlyMemory<float>>> GenerateEmbeddingsAsync(
        IList<string> data,
        Microsoft.SemanticKernel.Kernel? kernel = null,
        CancellationToken cancellationToken = default)
    {
        // A fresh kernel and connector are built on every call, so nothing is reused between
        // requests. The caller's kernel argument is ignored and null is passed on.
        var builder = Microsoft.SemanticKernel.Kernel.CreateBuilder();
        builder.AddHuggingFaceTextEmbeddingGeneration(_modelId, endpoint: new Uri(_endpoint), apiKey: _apiKey);
        var sKernel = builder.Build();
        var textEmbeddingGenerationService = sKernel.GetRequiredService<ITextEmbeddingGenerationService>();

        return await textEmbeddingGenerationService.GenerateEmbeddingsAsync(
            data,
            kernel: null,
            cancellationToken: cancellationToken);
    }
}
