/*
 * Tests the factory that turns a bot's settings into Semantic Kernel objects, with no call to any
 * model: the order of the chat history, the settings type and values for each provider, and that a
 * chat completion service can be built for every provider. Parameters encrypts a dummy key through
 * the host's encryption service before LLMParameters.Create, and points at a local endpoint that
 * no test contacts. The sampling values set there are the ones the settings test reads back.
 */
using Microsoft.SemanticKernel;
using Microsoft.SemanticKernel.ChatCompletion;
using Microsoft.SemanticKernel.Connectors.Ollama;
using Microsoft.SemanticKernel.Connectors.OpenAI;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Domain.Services;

namespace AIChatBot.Tests;

/// <summary>How the kernel, the chat history and the settings are built for each provider (offline).</summary>
[Collection("Module")]
public class SemanticKernelFactoryTests(ModuleFixture fixture)
{
    private SemanticKernelFactory Factory => fixture.Get<SemanticKernelFactory>();

    /// <summary>
    /// Values checked later: a limit of 64 output tokens, temperature 0.5, topP 0.9 and topK 7.
    /// </summary>
    private LLMParameters Parameters(AIChatProvider provider) =>
        LLMParameters.Create(fixture.Get<IEncryptionService>().EncryptText("key"), provider, "model", "http://127.0.0.1:1/",
                             maxOutputTokens: 64, temperature: 0.5f, topP: 0.9f, topK: 7);

    [Fact]
    public void The_history_holds_active_prompts_by_order_then_past_messages_oldest_first_then_the_context_and_the_message()
    {
        var culture = fixture.Get<ICulture>();
        // The content doubles as the prompt's second text, and the name is "P" followed by the
        // order.
        Prompt Prompt(string content, PromptType type, int order, PromptStatus status = PromptStatus.Active) =>
            SeldeLia.DevKit.AIChatBot.Domain.Bots.Prompt.Create(culture, content, type, content, "P" + order, order, status, 1);
        var chat = Chat.Create("bot", "user", "first", UserAuthenticationState.Authenticated);
        // The newer message is added first but backdated later than the older one. Passing them
        // newest first below checks that the history sorts them oldest first.
        var newer = ModuleFixture.MadeAt(chat.AddMessage("answer", MessageSender.Bot), DateTime.UtcNow.AddMinutes(-1));
        var older = ModuleFixture.MadeAt(chat.AddMessage("question", MessageSender.User), DateTime.UtcNow.AddMinutes(-2));

        // Expected result: the inactive prompt is dropped, and the active ones follow their order,
        // welcome (1) before rules (2). Then come the question, the answer, the passage as an
        // Assistant message with a "Retrieved Context: " prefix, and finally the current message
        // as User.
        var history = Factory.GetChatHistory("now",
            [Prompt("rules", PromptType.System, 2), Prompt("hidden", PromptType.User, 0, PromptStatus.Inactive), Prompt("welcome", PromptType.Assistant, 1)],
            culture, [newer, older], ["passage"]);

        Assert.Equal([(AuthorRole.Assistant, "welcome"), (AuthorRole.System, "rules"), (AuthorRole.User, "question"), (AuthorRole.Assistant, "answer"),
                      (AuthorRole.Assistant, "Retrieved Context: passage"), (AuthorRole.User, "now")],
                     history.Select(m => (m.Role, m.Content!)));
    }

    [Fact]
    public void Each_provider_gets_its_own_settings_type_with_the_sampling_values()
    {
        // Ollama's settings carry temperature, topP and topK.
        var ollama = Assert.IsType<OllamaPromptExecutionSettings>(Factory.GetSettings(Parameters(AIChatProvider.Ollama)));
        Assert.Equal((0.5f, 0.9f, 7), (ollama.Temperature, ollama.TopP, ollama.TopK));
        var openAI = Assert.IsType<OpenAIPromptExecutionSettings>(Factory.GetSettings(Parameters(AIChatProvider.OpenAI)));
        // OpenAI's settings carry the output limit as MaxTokens, with the temperature stored as a
        // double.
        Assert.Equal((64, 0.5), (openAI.MaxTokens, openAI.Temperature));
        Assert.IsType<Microsoft.SemanticKernel.Connectors.Google.GeminiPromptExecutionSettings>(Factory.GetSettings(Parameters(AIChatProvider.Google)));
        Assert.IsType<Microsoft.SemanticKernel.Connectors.Anthropic.AnthropicPromptExecutionSettings>(Factory.GetSettings(Parameters(AIChatProvider.Anthropic)));
    }

    /// <summary>
    /// Building the service must not need the network, since no request is sent during the test.
    /// </summary>
    [Theory]
    [InlineData(AIChatProvider.OpenAI)]
    [InlineData(AIChatProvider.AzureOpenAI)]
    [InlineData(AIChatProvider.Google)]
    [InlineData(AIChatProvider.Ollama)]
    [InlineData(AIChatProvider.HuggingFace)]
    [InlineData(AIChatProvider.Anthropic)]
    public async Task A_kernel_with_a_chat_service_is_built_for_every_provider(AIChatProvider provider) =>
        Assert.NotNull(await Factory.GetChatCompletionService(Parameters(provider)));
}
