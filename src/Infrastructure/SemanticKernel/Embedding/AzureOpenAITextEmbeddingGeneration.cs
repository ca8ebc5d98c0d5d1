/*
 * Adapts Azure OpenAI embeddings to the kernel's embedding interface. It stores the deployment,
 * endpoint and key, then on every GenerateEmbeddingsAsync call builds a new kernel and delegates
 * to that kernel's registered embedding service.
 */
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Embeddings;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Embedding;

internal class AzureOpenAITextEmbeddingGeneration(
        string deploymentName,
        string endpoint,
        string apiKey)
    : ITextEmbeddingGenerationService
{
    private readonly string _deploymentName = deploymentName;
    private readonly string _endpoint = endpoint;
    private readonly string _apiKey = apiKey;

    /// <summary>
    /// A fresh dictionary is built on each read, and it leaves the API key out.
    /// </summary>
    public IReadOnlyDictionary<string, object?> Attributes => new Dictionary<string, object?>()
    {
        { "DeploymentName", _deploymentName },
        { "Endpoint", _endpoint },
        { "Provider", "AzureOpenAI" }
    };

    public async Task<IList<ReadOnlyMemory<float>>> GenerateEmbeddingsAsync(
        IList<string> data,
        Kernel? kernel = null,
        CancellationToken cancellationToken = default)
    {
        IKernelBuilder builder = Kernel.CreateBuilder();
        
        builder.AddAzureOpenAITextEmbeddingGeneration(
            deploymentName: _deploymentName,
            endpoint: _endpoint,
            apiKey: _apiKey);

        var gen = builder.Build().GetRequiredService<ITextEmbeddingGenerationService>();

        // The caller's kernel argument is not forwarded, because null is passed instead; the
        // cancellation token is passed through.
        return await gen.GenerateEmbeddingsAsync(data, null, cancellationToken);
    }
}
