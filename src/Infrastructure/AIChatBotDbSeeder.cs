using SeldeLia.DevKit.AIChatBot.Resources;
using Microsoft.Extensions.DependencyInjection;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure;

/// <summary>
/// Writes the demo bot, with its prompts taken from the resource's prompt templates, unless a bot
/// with its system name is already stored, so running it again changes nothing.
/// </summary>
internal static class AIChatBotDbSeeder
{
    private const string DemoBotSystemName = "Demo";

    public static void SeedAIChatBotData(IServiceProvider serviceProvider)
    {
        using var scope = serviceProvider.CreateScope();
        SeedDemoBot(scope.ServiceProvider).GetAwaiter().GetResult();
    }

    private static async Task SeedDemoBot(IServiceProvider services)
    {
        var botRepository = services.GetRequiredService<IBotRepository>();
        if (await botRepository.GetBySystemName(DemoBotSystemName) is not null)
            return;

        var culture = services.GetRequiredService<ICulture>();
        var tokenCalculator = services.GetRequiredService<ITokenCalculator>();

        // The demo bot talks to a local Ollama server with its default port; Ollama takes no key.
        var bot = Bot.Create(botRepository, services.GetRequiredService<IEncryptionService>(),
            AIChatBotResource.Demo, DemoBotSystemName, string.Empty, AIChatProvider.Ollama,
            "llama3.2", "http://localhost:11434/", BotType.TextGeneration);

        var prompts = new (string SystemName, string Title, string Content, PromptType Type)[]
        {
            ("AssistantIntro", AIChatBotResource.Welcome_Message_Title, AIChatBotResource.AssistantIntro_Prompt_Template, PromptType.System),
            ("FormattingRules", AIChatBotResource.Prompt_Templates, AIChatBotResource.FormattingRules_Prompt_Template, PromptType.System),
            ("Coding", AIChatBotResource.Prompt_Templates, AIChatBotResource.Coding_Prompt_Template, PromptType.System),
            ("EmbeddingContextRules", AIChatBotResource.Prompt_Templates, AIChatBotResource.EmbeddingContextRules_Prompt_Template, PromptType.System),
            ("Welcome", AIChatBotResource.Welcome_Message_Title, AIChatBotResource.Welcome_Message_Content, PromptType.Assistant)
        };

        for (var order = 0; order < prompts.Length; order++)
        {
            var (systemName, title, content, type) = prompts[order];
            bot.CreatePrompt(culture, content, type, title, systemName, order + 1, PromptStatus.Active,
                tokenCalculator.CalculateTokens(content));
        }

        await botRepository.AddAsync(bot);
    }
}
