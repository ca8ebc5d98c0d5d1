/*
 * Drives the bot service end to end through the shared module fixture. Each test makes bots with
 * unique names through a helper, runs the create, update, access-control, widget and prompt
 * operations, and reads the results back through the service's query methods. Failed results are
 * checked for their exact single error text, so the tests pin down the user-facing messages. The
 * widget test gives the widget back at its end, because only one bot may hold it and every test in
 * the collection shares one module.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.AIChatBot.Services.Bots;
using SeldeLia.DevKit.Application.Services;

namespace AIChatBot.Tests;

/// <summary>The bot and prompt jobs of IBotService, and the rules they rest on.</summary>
[Collection("Module")]
public class BotJobTests(ModuleFixture fixture)
{
    /// <summary>
    /// Resolved from the fixture on each access rather than held in a field.
    /// </summary>
    private IBotService Bots => fixture.Get<IBotService>();

    /// <summary>
    /// Uses one value as both display and system name, and the fixed key "secret" that the first
    /// test decrypts back. If creation fails, the result's errors become the assertion message. The
    /// returned entity id is what every other service call takes.
    /// </summary>
    private async Task<string> CreateBot(string name, BotType type = BotType.TextGeneration, AIChatProvider provider = AIChatProvider.Ollama)
    {
        var result = await Bots.CreateBot(new CreateBotDto { DisplayName = name, SystemName = name, ApiKey = "secret", ModelName = "llama3", Provider = provider, BotType = type });
        Assert.True(result.IsSuccess, string.Join(" ", result.Errors));
        return result.Value.EntityId;
    }

    /// <summary>
    /// Every field of the access-control update is sent, with authentication and fixed request
    /// limits always set. Calling it with defaults therefore also clears an earlier widget
    /// assignment or token cap.
    /// </summary>
    private static UpdateBotAccessControlDto Access(int? maxInputTokens = null, bool widget = false, bool credit = false) =>
        new() { RequiresAuthentication = true, RequiresCredit = credit, FreeCredits = 2, MaxInputTokens = maxInputTokens,
                MaxRequestsPerDay = 50, MaxRequestsPerHour = 10, MaxRequestsPerMinute = 2, AssignedToWidget = widget };

    [Fact]
    public async Task A_bot_is_created_updated_and_read_in_every_form()
    {
        var name = ModuleFixture.Unique("Bot");
        var id = await CreateBot(name);
        var stored = (await Bots.GetBot(id)).Value;
        // The key is kept encrypted, so it only equals the plain text after the fixture's
        // encryption service decrypts it.
        Assert.Equal("secret", fixture.Get<IEncryptionService>().DecryptText(stored.LLMParameters.ApiKey));

        // Sending the stored key back, or no key, keeps it; a new key replaces it.
        var update = new UpdateBotPrimaryInfoDto
        {
            DisplayName = name + " v2", SystemName = name, InputTokensPerCredit = 1000, OutputTokensPerCredit = 500, CreditsPerRequest = 0.5m,
            ApiKey = stored.LLMParameters.ApiKey, ModelName = "llama3.2", Endpoint = "http://127.0.0.1:1/", Provider = AIChatProvider.Ollama,
            Temperature = 0.2f, TopP = 0.8f, TopK = 20, MaxOutputTokens = 100, BotType = BotType.TextGeneration
        };
        Assert.True((await Bots.UpdatePrimaryInfo(id, update)).IsSuccess);
        var updated = (await Bots.GetBotBySystemName(name)).Value;
        Assert.Equal(stored.LLMParameters.ApiKey, updated.LLMParameters.ApiKey);
        // Compared as one tuple so a failure shows all five values at once.
        Assert.Equal((name + " v2", "llama3.2", 0.2f, 20, 0.5m), (updated.DisplayName, updated.LLMParameters.ModelName, updated.LLMParameters.Temperature, updated.LLMParameters.TopK, updated.CreditsPerRequest));
        update.ApiKey = null;
        await Bots.UpdatePrimaryInfo(id, update);
        Assert.Equal(stored.LLMParameters.ApiKey, (await Bots.GetBot(id)).Value.LLMParameters.ApiKey);
        update.ApiKey = "other";
        await Bots.UpdatePrimaryInfo(id, update);
        // A new key is stored encrypted in its turn, so decrypting the stored value gives the new
        // plain text.
        Assert.Equal("other", fixture.Get<IEncryptionService>().DecryptText((await Bots.GetBot(id)).Value.LLMParameters.ApiKey));

        Assert.True((await Bots.UpdateAccessControl(id, Access(credit: true))).IsSuccess);
        // The value 2 is the Access helper's fixed per-minute limit.
        Assert.Equal(2, (await Bots.GetBot(id)).Value.AccessControl.MaxRequestsPerMinute);
        Assert.Equal(name + " v2", (await Bots.GetBotBasicInfoBySystemName(name)).Value.DisplayName);
        Assert.Contains((await Bots.GetBots()).Value, b => b.Id == id);

        // A user with no chats on the bot still gets a user-bot view. Its credit flag mirrors the
        // access control just saved, and its chat count is zero.
        var userBot = (await Bots.GetUserBot(id, "user-1")).Value;
        Assert.Equal((id, true, 0L), (userBot.BotId, userBot.BotRequiresCredit, userBot.ChatsCount));
        Assert.Contains((await Bots.GetUserBots("user-1")).Value, b => b.BotId == id);

        // A failed lookup carries exactly one error, which names the system name that was asked
        // for.
        Assert.Equal("Bot 'missing' was not found.", Assert.Single((await Bots.GetBotBySystemName("missing")).Errors));
    }

    [Fact]
    public async Task The_widget_bot_is_found_only_while_a_bot_holds_the_widget()
    {
        // No other test in the collection may leave a widget holder behind, or this first check
        // fails.
        Assert.Equal("No bot is assigned to the widget.", Assert.Single((await Bots.GetWidgetBot()).Errors));
        var id = await CreateBot(ModuleFixture.Unique("Bot"));
        await Bots.UpdateAccessControl(id, Access(widget: true));
        Assert.Equal(id, (await Bots.GetWidgetBot()).Value.Id);

        var second = await CreateBot(ModuleFixture.Unique("Bot"));
        // The second assignment is refused while the first bot still holds the widget.
        Assert.Equal("Only one bot can be assigned to the widget.", Assert.Single((await Bots.UpdateAccessControl(second, Access(widget: true))).Errors));
        // Default access settings release the widget, so later tests and reruns start without a
        // holder.
        await Bots.UpdateAccessControl(id, Access());
    }

    [Fact]
    public async Task Prompts_are_created_updated_and_removed_with_unique_names_within_the_token_budget()
    {
        var id = await CreateBot(ModuleFixture.Unique("Bot"));
        // An active system prompt, so its tokens count against the input budget checked further
        // down.
        var prompt = new CreatePromptDto { BotId = id, Content = "Answer in one sentence.", Title = "Short", SystemName = "Short", Order = 1, Type = PromptType.System, Status = PromptStatus.Active };
        Assert.True((await Bots.CreatePrompt(prompt)).IsSuccess);
        // Creating the same prompt again on the same bot is refused, because its system name is
        // taken.
        Assert.Equal("System name is already in use.", Assert.Single((await Bots.CreatePrompt(prompt)).Errors));

        // The bot has exactly one prompt at this point, so Single finds its id.
        var promptId = (await Bots.GetBot(id)).Value.Prompts.Single().Id;
        var update = new UpdatePromptDto { BotId = id, PromptId = promptId, Content = "Answer in two short sentences, please.", Title = "Short", SystemName = "Short", Order = 1, Type = PromptType.System, Status = PromptStatus.Active };
        Assert.True((await Bots.UpdatePrompt(update)).IsSuccess);
        var updated = (await Bots.GetBot(id)).Value.Prompts.Single();
        // Tokens are counted again from the new content on update; this sentence counts as 8.
        Assert.Equal((update.Content, 8), (updated.Content, updated.Tokens));

        // 8 prompt tokens and the 200-token margin fit in 210, but a longer prompt does not.
        Assert.True((await Bots.UpdateAccessControl(id, Access(maxInputTokens: 210))).IsSuccess);
        // Ten copies of the sentence push the prompt's tokens plus the 200 margin past the 210
        // cap, so the update is refused.
        update.Content = string.Join(" ", Enumerable.Repeat("Always be polite.", 10));
        Assert.Equal("Max input tokens must cover the active prompts' tokens plus a margin of 200 tokens for the message.",
            Assert.Single((await Bots.UpdatePrompt(update)).Errors));

        Assert.True((await Bots.RemovePrompt(id, promptId)).IsSuccess);
        // After the only prompt is removed, the bot's prompt list is empty.
        Assert.Empty((await Bots.GetBot(id)).Value.Prompts);
    }

    [Fact]
    public async Task Image_bots_are_accepted_only_on_Google()
    {
        // An image bot on a provider other than Google is refused at creation.
        var refused = await Bots.CreateBot(new CreateBotDto { DisplayName = ModuleFixture.Unique("Img"), SystemName = ModuleFixture.Unique("Img"), ApiKey = "k", ModelName = "m", Provider = AIChatProvider.OpenAI, BotType = BotType.ImageGeneration });
        Assert.Equal("Image generation is only supported with the Google provider.", Assert.Single(refused.Errors));
        // The same bot type is accepted on Google; the helper asserts success.
        await CreateBot(ModuleFixture.Unique("Img"), BotType.ImageGeneration, AIChatProvider.Google);
    }
}
