// Stand-in for Microsoft.SemanticKernel.Connectors.HuggingFace (not served by the registry): hands on to the OpenAI connector at the HuggingFace OpenAI-compatible endpoint.
using System.ClientModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using OpenAI;

namespace Microsoft.SemanticKernel.Connectors.HuggingFace
{
    /// <summary>HuggingFace sampling settings. The OpenAI connector re-reads settings from their base-type JSON,
    /// so the values live in <see cref="PromptExecutionSettings.ExtensionData"/> under the OpenAI names.</summary>
    public sealed class HuggingFacePromptExecutionSettings : PromptExecutionSettings
    {
        /// <summary>Sampling temperature.</summary>
        [JsonIgnore] public float Temperature { get => Get<float?>("temperature") ?? 0; set => Set("temperature", value); }

        /// <summary>Nucleus sampling probability mass.</summary>
        [JsonIgnore] public float? TopP { get => Get<float?>("top_p"); set => Set("top_p", value); }

        /// <summary>Penalty for tokens already present.</summary>
        [JsonIgnore] public float? PresencePenalty { get => Get<float?>("presence_penalty"); set => Set("presence_penalty", value); }

        /// <summary>Maximum number of output tokens.</summary>
        [JsonIgnore] public int? MaxTokens { get => Get<int?>("max_tokens"); set => Set("max_tokens", value); }

        private T? Get<T>(string key) => ExtensionData?.TryGetValue(key, out var v) == true
            ? v is JsonElement e ? e.Deserialize<T>() : (T?)v : default;

        private void Set(string key, object? value)
        {
            var data = ExtensionData ?? new Dictionary<string, object>();
            if (value is null) data.Remove(key); else data[key] = value;
            ExtensionData = data;
        }
    }
}

namespace Microsoft.SemanticKernel
{
    /// <summary>Registers HuggingFace services (OpenAI-compatible API) on a kernel builder.</summary>
    public static class HuggingFaceKernelBuilderExtensions
    {
        /// <summary>Adds a chat completion service for <paramref name="model"/> at the OpenAI-compatible <paramref name="endpoint"/>.</summary>
        public static IKernelBuilder AddHuggingFaceChatCompletion(this IKernelBuilder builder, string model, Uri endpoint, string? apiKey = null) =>
            builder.AddOpenAIChatCompletion(model, endpoint, apiKey);

        /// <summary>Adds a text embedding service for <paramref name="model"/> at the OpenAI-compatible <paramref name="endpoint"/>.</summary>
        public static IKernelBuilder AddHuggingFaceTextEmbeddingGeneration(this IKernelBuilder builder, string model, Uri endpoint, string? apiKey = null) =>
            builder.AddOpenAITextEmbeddingGeneration(model, new OpenAIClient(new ApiKeyCredential(string.IsNullOrEmpty(apiKey) ? "none" : apiKey), new OpenAIClientOptions { Endpoint = endpoint }));
    }
}
