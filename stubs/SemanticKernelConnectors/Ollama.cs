// Stand-in for Microsoft.SemanticKernel.Connectors.Ollama (not served by the registry): hands on to OllamaSharp.
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Embeddings;
using OllamaSharp;

namespace Microsoft.SemanticKernel.Connectors.Ollama
{
    /// <summary>Ollama sampling settings; SK hands them to OllamaSharp as ChatOptions.</summary>
    public sealed class OllamaPromptExecutionSettings : PromptExecutionSettings
    {
        /// <summary>Sampling temperature.</summary>
        [JsonPropertyName("temperature")] public float? Temperature { get; set; }

        /// <summary>Nucleus sampling probability mass.</summary>
        [JsonPropertyName("top_p")] public float? TopP { get; set; }

        /// <summary>Number of most likely tokens sampled from.</summary>
        [JsonPropertyName("top_k")] public int? TopK { get; set; }
    }
}

namespace Microsoft.SemanticKernel
{
    /// <summary>Registers Ollama services (OllamaSharp's IChatClient / IEmbeddingGenerator) on a kernel builder.</summary>
    public static class OllamaKernelBuilderExtensions
    {
        /// <summary>Adds an Ollama <see cref="IChatCompletionService"/> for <paramref name="modelId"/> at <paramref name="endpoint"/>.</summary>
        public static IKernelBuilder AddOllamaChatCompletion(this IKernelBuilder builder, string modelId, Uri endpoint)
        {
            builder.Services.AddSingleton<IChatCompletionService>(sp => new OllamaApiClient(endpoint, modelId).AsChatCompletionService(sp));
            return builder;
        }

        /// <summary>Adds an Ollama <see cref="ITextEmbeddingGenerationService"/> for <paramref name="modelId"/> at <paramref name="endpoint"/>.</summary>
        public static IKernelBuilder AddOllamaTextEmbeddingGeneration(this IKernelBuilder builder, string modelId, Uri endpoint)
        {
            builder.Services.AddSingleton<ITextEmbeddingGenerationService>(sp => new OllamaApiClient(endpoint, modelId).AsTextEmbeddingGenerationService(sp));
            return builder;
        }
    }
}
