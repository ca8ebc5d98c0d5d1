/*
 * Wraps OpenAI embeddings as an ITextEmbeddingGenerationService. It holds the model name and API
 * key, and each request builds a kernel with the OpenAI connector and forwards the texts. Unlike
 * the Hugging Face and Ollama variants, no endpoint is passed.
 */
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.Embeddings;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Embedding;

internal class OpenAITextEmbeddingGeneration(
    string modelName,
    string apiKey) : ITextEmbeddingGenerationService
{
    private readonly string _modelName = modelName;
    private readonly string _apiKey = apiKey;

    public IReadOnlyDictionary<string, object?> Attributes => new Dictionary<string, object?>
    {
        { "ModelName", _modelName },
        { "Provider", "OpenAI" }
    };

    public async Task<IList<ReadOnlyMemory<float>>> GenerateEmbeddingsAsync(
        IList<string> data,
        Microsoft.SemanticKernel.Kernel? kernel = null,
        CancellationToken cancellationToken = default)
    {
        // A new kernel is built on every call, so nothing is cached between requests. The kernel
        // parameter is ignored and null is forwarded.
        var builder = Microsoft.SemanticKernel.Kernel.CreateBuilder();
        builder.AddOpenAITextEmbeddingGeneration(_modelName, _apiKey);
        var sKernel = builder.Build();
        var textEmbeddingGenerationService = sKernel.GetRequiredService<ITextEmbeddingGenerationService>();
        return await textEmbeddingGenerationService.GenerateEmbeddingsAsync(
            data,
            kernel: null,
            cancellationToken: cancellationToken);
             
    }
}
