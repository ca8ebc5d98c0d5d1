/*
 * Turns a bot's model settings into a streaming chat request through Semantic Kernel. Each call
 * builds a fresh kernel: the stored API key is decrypted with the configured private key, and the
 * provider value picks the chat-completion connector. The request history is assembled from active
 * prompts, past messages, retrieved snippets and the new message. One set of execution settings
 * carries temperature, sampling, penalties and the output limit. The caller receives the stream
 * itself, and the reply text arrives as it is enumerated.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Application.Services;

using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Connectors.OpenAI;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services;

public class AIChatProviderFactory : IAIChatProviderFactory
{
    private readonly IEncryptionService _encryptionService;
    private readonly AIChatBotSettings _aiChatBotSettings;

    public AIChatProviderFactory(IEncryptionService encryptionService, AIChatBotSettings aiChatBotSettings)
    {
        _encryptionService = encryptionService;
        _aiChatBotSettings = aiChatBotSettings;
    }

    public async Task<IAsyncEnumerable<StreamingChatMessageContent>> GetStreamingChatMessageContentsAsync(LLMParameters parameters, IEnumerable<Prompt> prompts, string userMessage, IEnumerable<Message> messagesHistory = null, IEnumerable<string> embeddingMessages = null, CancellationToken cancellationToken = default)
    {
        // Kernel creation, history and settings are built before the stream is returned, so a
        // setup exception such as an unsupported provider surfaces when this method is awaited,
        // before any stream exists.
        var chatCompletionService = await GetChatCompletionService(parameters);

        return
            chatCompletionService
            .GetStreamingChatMessageContentsAsync(
                chatHistory: GetChatHistory(prompts, userMessage, messagesHistory, embeddingMessages),
                executionSettings: GetSettings(parameters),
                kernel: null,
                cancellationToken: cancellationToken);
    }

    private async Task<IChatCompletionService> GetChatCompletionService(LLMParameters parameters)
    {
        var kernel = await CreateKernelAsync(parameters);

        return kernel.GetRequiredService<IChatCompletionService>();
    }

    private async Task<Kernel> CreateKernelAsync(LLMParameters parameters)
    {
        var kernelBuilder = Kernel.CreateBuilder();

        // Decrypted for every provider before the switch; the Ollama branch does not use the
        // result.
        var apiKey = Bot.DecryptApiKey(_encryptionService, _aiChatBotSettings.EncryptionPrivateKey, parameters.ApiKey);

        // Azure OpenAI, Hugging Face and Ollama also read parameters.Endpoint; the latter two wrap
        // it in a Uri, so a null or malformed endpoint throws here and SendMessageToBot reports it
        // as BotStreamContentFailed.
        switch (parameters.Provider)
        {
            case AIChatProvider.OpenAI:
                kernelBuilder.AddOpenAIChatCompletion(
                    modelId: parameters.ModelName,
                    apiKey: apiKey
                );
                break;

            // For Azure, the model name is passed as the deployment name.
            case AIChatProvider.AzureOpenAI:
                kernelBuilder.AddAzureOpenAIChatCompletion(
                    deploymentName: parameters.ModelName,
                    endpoint: parameters.Endpoint,
                    apiKey: apiKey
                );
                break;

            case AIChatProvider.HuggingFace:
                kernelBuilder.AddHuggingFaceChatCompletion(
                     model: parameters.ModelName,
                     endpoint: new Uri(parameters.Endpoint),
                     apiKey: apiKey
                 );
                break;

            case AIChatProvider.Google:
                kernelBuilder.AddGoogleAIGeminiChatCompletion(
                     modelId: parameters.ModelName,
                     apiKey: apiKey
                 );
                break;

            case AIChatProvider.Ollama:
                kernelBuilder.AddOllamaChatCompletion(
                     modelId: parameters.ModelName,
                     endpoint: new Uri(parameters.Endpoint)
                 );
                break;

            case AIChatProvider.Anthropic:
                kernelBuilder.AddAnthropicChatCompletion(
                    modelId: parameters.ModelName,
                    apiKey: apiKey
                );
                break;

            default:
                // An unknown provider fails here, before any request is made.
                throw new NotSupportedException($"Provider '{parameters.Provider}' is not supported.");
        }

        return kernelBuilder.Build();
    }

    /// <summary>
    /// Order of the history is prompts, then past messages, then retrieved snippets, then the new
    /// user message; reordering changes what the model treats as latest.
    /// </summary>
    private ChatHistory GetChatHistory(IEnumerable<Prompt> prompts, string userMessage, IEnumerable<Message> messagesHistory, IEnumerable<string> embeddingMessages)
    {
        var chatHistory = new ChatHistory();

        // OrderBy is stable, so prompts with equal Order keep their stored order; inactive prompts
        // and unknown types add nothing.
        var sortedPrompts = prompts.OrderBy(p => p.Order);

        foreach (var prompt in sortedPrompts)
        {
            if (prompt.Status != PromptStatus.Inactive)
            {
                switch (prompt.Type)
                {
                    case PromptType.System:
                        // Each turn also carries its role as a text prefix; for example, a system
                        // prompt "Be brief" is sent as "System: Be brief".
                        chatHistory.AddSystemMessage($"System: {prompt.Content}");
                        break;
                    case PromptType.User:
                        chatHistory.AddUserMessage($"User: {prompt.Content}");
                        break;
                    case PromptType.Assistant:
                        chatHistory.AddAssistantMessage($"Assistant: {prompt.Content}");
                        break;
                    case PromptType.Developer:
                        chatHistory.AddDeveloperMessage($"Developer: {prompt.Content}");
                        break;
                    default:
                        break;
                }
            }
        }

        // A null history counts as none; messages are replayed oldest first.
        var sortedMessages = (messagesHistory ?? Enumerable.Empty<Message>()).OrderBy(m => m.CreationTime.DateTime);

        foreach (var message in sortedMessages)
        {
            // Any sender other than User is replayed as an assistant turn.
            if (message.Sender == MessageSender.User)
            {
                chatHistory.AddUserMessage($"User: {message.Content}");
            }
            else
            {
                chatHistory.AddAssistantMessage($"Assistant: {message.Content}");
            }
        }

        // Example: a system prompt "Be brief", a stored "Hi"/"Hello" exchange, the snippet
        // "Refunds take a week" and the new message "How long?" give System: Be brief, User: Hi,
        // Assistant: Hello, Assistant: Retrieved Context: Refunds take a week, User: How long?
        if (embeddingMessages != null && embeddingMessages.Any())
        {
            foreach (var embeddingMessage in embeddingMessages)
            {
                // Snippets are added before the user message as assistant turns, so the history
                // ends with the user's question.
                chatHistory.AddAssistantMessage($"Retrieved Context: {embeddingMessage}");
            }
        }

        chatHistory.AddUserMessage($"User: {userMessage}");

        return chatHistory;
    }

    private PromptExecutionSettings GetSettings(LLMParameters parameters)
    {
        // One OpenAI settings object is built for every provider and sent with each request, with
        // its values taken straight from the bot's LLMParameters.
        var execSettings = new OpenAIPromptExecutionSettings
        {
            Temperature = parameters.Temperature,  // controls creativity
            TopP = parameters.TopP,                // controls diversity
            FrequencyPenalty = parameters.FrequencyPenalty, // penalize repeated words
            PresencePenalty = parameters.PresencePenalty,  // encourage new content
            MaxTokens = parameters.MaxOutputTokens
        };

        return execSettings;
    }
}
