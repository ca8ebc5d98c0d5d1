// Stand-in for Microsoft.SemanticKernel.Connectors.Anthropic (not served by the registry): hands on to the Anthropic package's IChatClient.
using System.Text.Json.Serialization;
using Anthropic;
using Microsoft.Extensions.AI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.SemanticKernel.ChatCompletion;

namespace Microsoft.SemanticKernel.Connectors.Anthropic
{
    /// <summary>Anthropic sampling settings; SK hands them to the Anthropic client as ChatOptions.</summary>
    public sealed class AnthropicPromptExecutionSettings : PromptExecutionSettings
    {
        /// <summary>Sampling temperature.</summary>
        [JsonPropertyName("temperature")] public double? Temperature { get; set; }

        /// <summary>Nucleus sampling probability mass.</summary>
        [JsonPropertyName("top_p")] public float? TopP { get; set; }

        /// <summary>Maximum number of output tokens.</summary>
        [JsonPropertyName("max_tokens")] public int? MaxTokens { get; set; }
    }
}

namespace Microsoft.SemanticKernel
{
    /// <summary>Registers Anthropic services on a kernel builder.</summary>
    public static class AnthropicKernelBuilderExtensions
    {
        /// <summary>Adds an Anthropic <see cref="IChatCompletionService"/> for <paramref name="modelId"/>.</summary>
        public static IKernelBuilder AddAnthropicChatCompletion(this IKernelBuilder builder, string modelId, string apiKey)
        {
            builder.Services.AddSingleton<IChatCompletionService>(sp => new AnthropicClient { ApiKey = apiKey }.AsIChatClient(modelId).AsChatCompletionService(sp));
            return builder;
        }
    }
}
