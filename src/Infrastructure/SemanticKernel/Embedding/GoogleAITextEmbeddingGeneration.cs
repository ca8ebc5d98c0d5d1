/*
 * Wraps Google AI embeddings behind the kernel's embedding interface: each GenerateEmbeddingsAsync
 * call builds a throwaway kernel from the stored model name and key and hands it the whole batch.
 */
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Connectors.Google;
using Microsoft.SemanticKernel.Embeddings;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Embedding;

internal class GoogleAITextEmbeddingGeneration(
        string modelName,
        string apiKey)
    : ITextEmbeddingGenerationService
{
    private readonly string _modelName = modelName;
    private readonly string _apiKey = apiKey;

    public IReadOnlyDictionary<string, object?> Attributes => new Dictionary<string, object?>()
    {
        { "ModelName", _modelName },
        { "Provider", "Google" }
    };

    public async Task<IList<ReadOnlyMemory<float>>> GenerateEmbeddingsAsync(
        IList<string> data,
        Kernel? kernel = null,
        CancellationToken cancellationToken = default)
    {
        IKernelBuilder builder = Kernel.CreateBuilder();
        
        // Registers against the v1beta Google AI API version, the same version
        // SemanticKernelFactory uses for Gemini chat.
        builder.AddGoogleAIEmbeddingGeneration(
            _modelName,
            _apiKey,
            GoogleAIVersion.V1_Beta);

        var gen = builder.Build().GetRequiredService<ITextEmbeddingGenerationService>();

        // The texts go through as one batch, and the returned list is passed back unchanged.
        return await gen.GenerateEmbeddingsAsync(data, null, cancellationToken);
    }
}
