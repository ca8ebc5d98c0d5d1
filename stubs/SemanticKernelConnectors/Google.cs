// Stand-in for Microsoft.SemanticKernel.Connectors.Google (not served by the registry): hands on to Google.GenAI's IChatClient / IEmbeddingGenerator.
using System.Text.Json.Serialization;
using Google.GenAI;
using Google.GenAI.Types;
using Microsoft.Extensions.AI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Connectors.Google;
using Microsoft.SemanticKernel.Embeddings;

namespace Microsoft.SemanticKernel.Connectors.Google
{
    /// <summary>Gemini API version.</summary>
    public enum GoogleAIVersion
    {
        /// <summary>Stable API, "v1".</summary>
        V1,
        /// <summary>Beta API, "v1beta".</summary>
        V1_Beta
    }

    /// <summary>Gemini sampling settings; SK hands them to Google.GenAI as ChatOptions.</summary>
    public sealed class GeminiPromptExecutionSettings : PromptExecutionSettings
    {
        /// <summary>Sampling temperature.</summary>
        [JsonPropertyName("temperature")] public double? Temperature { get; set; }

        /// <summary>Nucleus sampling probability mass.</summary>
        [JsonPropertyName("top_p")] public double? TopP { get; set; }

        /// <summary>Number of most likely tokens sampled from.</summary>
        [JsonPropertyName("top_k")] public int? TopK { get; set; }

        /// <summary>Maximum number of output tokens.</summary>
        [JsonPropertyName("max_tokens")] public int? MaxTokens { get; set; }
    }
}

namespace Microsoft.SemanticKernel
{
    /// <summary>Registers Google Gemini services on a kernel builder.</summary>
    public static class GoogleAIKernelBuilderExtensions
    {
        /// <summary>Adds a Gemini <see cref="IChatCompletionService"/> for <paramref name="modelId"/>.</summary>
        public static IKernelBuilder AddGoogleAIGeminiChatCompletion(this IKernelBuilder builder, string modelId, string apiKey, GoogleAIVersion apiVersion = GoogleAIVersion.V1_Beta)
        {
            builder.Services.AddSingleton<IChatCompletionService>(sp => CreateClient(apiKey, apiVersion).AsIChatClient(modelId).AsChatCompletionService(sp));
            return builder;
        }

        /// <summary>Adds a Gemini <see cref="ITextEmbeddingGenerationService"/> for <paramref name="modelId"/>.</summary>
        public static IKernelBuilder AddGoogleAIEmbeddingGeneration(this IKernelBuilder builder, string modelId, string apiKey, GoogleAIVersion apiVersion = GoogleAIVersion.V1_Beta)
        {
            builder.Services.AddSingleton<ITextEmbeddingGenerationService>(sp => CreateClient(apiKey, apiVersion).AsIEmbeddingGenerator(modelId).AsTextEmbeddingGenerationService(sp));
            return builder;
        }

        private static Client CreateClient(string apiKey, GoogleAIVersion version) =>
            new(apiKey: apiKey, httpOptions: new HttpOptions { ApiVersion = version == GoogleAIVersion.V1 ? "v1" : "v1beta" });
    }
}
