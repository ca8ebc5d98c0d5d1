/*
 * Turns stored LLM settings into Semantic Kernel objects for chat and embeddings. For a chat turn,
 * GetStreamingChatMessageContents decrypts the API key and builds a kernel for the configured
 * provider. It then adds the DateTime plugin, assembles the chat history from prompts, past
 * messages, retrieved context and the new question, picks provider-specific execution settings and
 * starts a streaming completion. Chat providers are resolved twice by the same enum, once in
 * BuildKernel and once in GetSettings, so a new provider must be added to both switches.
 * GetEmbeddingService does the same key decryption for embedding providers.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Embedding;
using SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Plugins;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Domain.Services;
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Connectors.Anthropic;
using Microsoft.SemanticKernel.Connectors.AzureOpenAI;
using Microsoft.SemanticKernel.Connectors.Google;
using Microsoft.SemanticKernel.Connectors.HuggingFace;
using Microsoft.SemanticKernel.Connectors.Ollama;
using Microsoft.SemanticKernel.Connectors.OpenAI;
using Microsoft.SemanticKernel.Embeddings;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel;

public class SemanticKernelFactory(IEncryptionService encryptionService)
{
    /// <summary>
    /// Used only to decrypt stored API keys, in BuildKernel and GetEmbeddingService.
    /// </summary>
    private readonly IEncryptionService _encryptionService = encryptionService;

    public async Task<IAsyncEnumerable<StreamingChatMessageContent>> GetStreamingChatMessageContents(
        string userMessage,
        LLMParameters parameters,
        IEnumerable<Prompt> prompts,
        ICulture culture,
        IEnumerable<Message> messagesHistory,
        IEnumerable<string> embeddingMessages,
        CancellationToken cancellationToken)
    {
        // Each call builds a new kernel, so plugins and services are not shared between requests.
        var kernel = await BuildKernel(parameters);
        
        // Because the plugin is added here rather than in BuildKernel, only the streaming path
        // exposes get_time and get_date, and kernels behind GetChatCompletionService carry no
        // plugins. The Auto function choice set in GetSettings lets the model call these
        // functions.
        kernel.Plugins.AddFromType<DateTimePlugin>("DateTime");
        
        var chatCompletion = kernel.GetRequiredService<IChatCompletionService>();
        
        var chatHistory = GetChatHistory(userMessage, prompts, culture, messagesHistory, embeddingMessages);
        
        var settings = GetSettings(parameters);

        // The kernel is passed so that function calls requested by the model can be resolved
        // against its plugins; the stream is handed back for the caller to enumerate.
        return chatCompletion.GetStreamingChatMessageContentsAsync(chatHistory, settings, kernel, cancellationToken);
    }

    public async Task<IChatCompletionService> GetChatCompletionService(LLMParameters parameters)
    {
        var kernel = await BuildKernel(parameters);
        
        // Returns only the chat service, with no plugins registered.
        return kernel.GetRequiredService<IChatCompletionService>();
    }

    /// <summary>
    /// Builds a kernel holding one chat completion service, chosen by Provider. Despite the Task
    /// return type, it awaits nothing and completes synchronously.
    /// </summary>
    public async Task<Kernel> BuildKernel(LLMParameters parameters)
    {
        var builder = Kernel.CreateBuilder();

        // The key is decrypted before the switch for every provider, even Ollama, which receives
        // only a model name and an endpoint.
        var apiKey = _encryptionService.DecryptText(parameters.ApiKey);
        switch (parameters.Provider)
        {
            case AIChatProvider.OpenAI:

                builder.AddOpenAIChatCompletion(
                    parameters.ModelName,
                    apiKey);

                break;

            case AIChatProvider.AzureOpenAI:

                builder.AddAzureOpenAIChatCompletion(
                    parameters.ModelName,
                    parameters.Endpoint,
                    apiKey);

                break;

            case AIChatProvider.HuggingFace:

                // HuggingFace and Ollama need Endpoint as an absolute URI: new Uri throws
                // ArgumentNullException for null and UriFormatException for a malformed value,
                // while Azure takes the endpoint as a plain string.
                builder.AddHuggingFaceChatCompletion(
                    parameters.ModelName,
                    new Uri(parameters.Endpoint),
                    apiKey);

                break;

            case AIChatProvider.Google:

                builder.AddGoogleAIGeminiChatCompletion(
                    parameters.ModelName,
                    apiKey,
                    GoogleAIVersion.V1_Beta);

                break;

            case AIChatProvider.Ollama:

                builder.AddOllamaChatCompletion(
                    parameters.ModelName,
                    new Uri(parameters.Endpoint));

                break;

            case AIChatProvider.Anthropic:

                builder.AddAnthropicChatCompletion(
                    parameters.ModelName,
                    apiKey);

                break;

            default:

                // An unknown provider fails here, before GetSettings is reached; GetSettings on
                // its own would fall back to default settings.
                throw new NotSupportedException($"Provider '{parameters.Provider}' is not supported.");
        }

        return builder.Build();
    }

    /// <summary>
    /// Order of messages: active prompts sorted by Order, then past messages oldest first, then the
    /// retrieved context, then the new user message.
    /// </summary>
    public ChatHistory GetChatHistory(
        string userMessage,
        IEnumerable<Prompt> prompts,
        ICulture culture,
        IEnumerable<Message> messagesHistory,
        IEnumerable<string> embeddingMessages)
    {
        var chatHistory = new ChatHistory();
        
        // OrderBy is stable, so prompts with equal Order keep their input order. For example, a
        // System prompt with Order 2 and a User prompt with Order 1 yield the User prompt first.
        // Inactive prompts are skipped after sorting.
        foreach (var prompt in prompts.OrderBy(p => p.Order))
        {
            if (prompt.Status == PromptStatus.Inactive)
                continue;

            var localizedPrompt = prompt.GetLocalizedPrompt(culture);

            // A PromptType outside these four cases is dropped without error.
            switch (prompt.Type)
            {
                case PromptType.System:

                    chatHistory.AddSystemMessage(localizedPrompt.Content);
                    break;

                case PromptType.User:

                    chatHistory.AddUserMessage(localizedPrompt.Content);
                    break;

                case PromptType.Assistant:

                    chatHistory.AddAssistantMessage(localizedPrompt.Content);
                    break;

                case PromptType.Developer:

                    chatHistory.AddDeveloperMessage(localizedPrompt.Content);
                    break;
            }
        }

        // The sort uses CreationTime.DateTime, which is the clock reading without its UTC offset.
        foreach (var message in messagesHistory.OrderBy(m => m.CreationTime.DateTime))
        {
            // Any sender other than User becomes an assistant message, and Content is assumed to
            // be non-null.
            switch (message.Sender)
            {
                case MessageSender.User:

                    chatHistory.AddUserMessage(message.Content!);
                    break;

                default:

                    chatHistory.AddAssistantMessage(message.Content!);
                    break;
            }
        }

        // A null or empty sequence adds nothing, and the null test covers callers that pass null.
        if (embeddingMessages != null && embeddingMessages.Any())
        {
            foreach (var embeddingMessage in embeddingMessages)
            {
                // Retrieved context comes before the user's latest turn, added as assistant
                // messages with a fixed label, so the history ends with the question.
                chatHistory.AddAssistantMessage("Retrieved Context: " + embeddingMessage);
            }
        }

        // The new question always ends the history, after any retrieved context.
        chatHistory.AddUserMessage(userMessage);

        return chatHistory;
    }

    /// <summary>
    /// Maps the shared LLMParameters onto each provider's own settings type, and fields a provider
    /// type lacks are dropped. Google, Ollama and Anthropic get no penalties, HuggingFace gets no
    /// FrequencyPenalty, and Ollama gets no MaxTokens; only Google and Ollama get TopK. Every named
    /// provider gets FunctionChoiceBehavior.Auto so that the kernel's plugins can be invoked.
    /// </summary>
    public PromptExecutionSettings GetSettings(LLMParameters parameters)
    {
        switch (parameters.Provider)
        {
            case AIChatProvider.OpenAI:

                // Temperature, TopP and the penalties are cast to double?, and a null value stays
                // null.
                return new OpenAIPromptExecutionSettings()
                {
                    Temperature = (double?)parameters.Temperature,
                    TopP = (double?)parameters.TopP,
                    FrequencyPenalty = (double?)parameters.FrequencyPenalty,
                    PresencePenalty = (double?)parameters.PresencePenalty,
                    MaxTokens = parameters.MaxOutputTokens,
                    FunctionChoiceBehavior = FunctionChoiceBehavior.Auto()
                };

            case AIChatProvider.Google:

                return new GeminiPromptExecutionSettings()
                {
                    Temperature = (double?)parameters.Temperature,
                    TopP = (double?)parameters.TopP,
                    TopK = parameters.TopK,
                    MaxTokens = parameters.MaxOutputTokens,
                    FunctionChoiceBehavior = FunctionChoiceBehavior.Auto()
                };

            case AIChatProvider.Ollama:

                return new OllamaPromptExecutionSettings()
                {
                    Temperature = parameters.Temperature,
                    TopP = parameters.TopP,
                    TopK = parameters.TopK,
                    FunctionChoiceBehavior = FunctionChoiceBehavior.Auto()
                };

            case AIChatProvider.AzureOpenAI:

                return new AzureOpenAIPromptExecutionSettings()
                {
                    Temperature = (double?)parameters.Temperature,
                    TopP = (double?)parameters.TopP,
                    FrequencyPenalty = (double?)parameters.FrequencyPenalty,
                    PresencePenalty = (double?)parameters.PresencePenalty,
                    MaxTokens = parameters.MaxOutputTokens,
                    FunctionChoiceBehavior = FunctionChoiceBehavior.Auto()
                };

            case AIChatProvider.HuggingFace:

                return new HuggingFacePromptExecutionSettings()
                {
                    Temperature = parameters.Temperature ?? 0,
                    TopP = parameters.TopP,
                    PresencePenalty = parameters.PresencePenalty,
                    MaxTokens = parameters.MaxOutputTokens,
                    FunctionChoiceBehavior = FunctionChoiceBehavior.Auto()
                };

            case AIChatProvider.Anthropic:

                return new AnthropicPromptExecutionSettings()
                {
                    Temperature = (double?)parameters.Temperature,
                    TopP = parameters.TopP,
                    MaxTokens = parameters.MaxOutputTokens,
                    FunctionChoiceBehavior = FunctionChoiceBehavior.Auto()
                };

            default:

                // Unmatched providers get base settings with no FunctionChoiceBehavior set.
                return new PromptExecutionSettings();
        }
    }

    /// <summary>
    /// Returns an embedding service for the provider and passes the decrypted key to every provider
    /// except Ollama, which gets the model name and endpoint only. OpenAI and Google ignore the
    /// endpoint, and Azure treats modelName as the deployment name. Unknown providers raise
    /// ArgumentException, not the NotSupportedException used for chat.
    /// </summary>
    public ITextEmbeddingGenerationService GetEmbeddingService(AIEmbeddingProvider provider, string apiKey, string modelName, string endpoint)
    {
        var decryptedApiKey = _encryptionService.DecryptText(apiKey);

        return provider switch
        {
            AIEmbeddingProvider.OpenAI => new OpenAITextEmbeddingGeneration(modelName, decryptedApiKey),
            AIEmbeddingProvider.Google => new GoogleAITextEmbeddingGeneration(modelName: modelName, apiKey: decryptedApiKey),
            AIEmbeddingProvider.Ollama => new OllamaTextEmbeddingGeneration(modelName, endpoint),
            AIEmbeddingProvider.AzureOpenAI => new AzureOpenAITextEmbeddingGeneration(deploymentName: modelName, endpoint: endpoint, apiKey: decryptedApiKey),
            AIEmbeddingProvider.HuggingFace => new HuggingFaceTextEmbeddingGeneration(modelName, decryptedApiKey, endpoint),
            _ => throw new ArgumentException($"Unsupported AI provider: {provider}", nameof(provider))
        };
    }
}
