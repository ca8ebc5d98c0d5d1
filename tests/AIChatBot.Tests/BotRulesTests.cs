/*
 * Checks the bot aggregate's validation directly, without the service layer. Bot.Create,
 * UpdateAccessControl, AccessControl.Create and LLMParameters.Create each throw DomainException
 * with the messages asserted here. The widget test saves both bots in the real repository so the
 * single-holder check can see the other bot. It deletes the holder in a finally block so the
 * widget is free for the rest of the collection.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Domain.Exceptions;

namespace AIChatBot.Tests;

/// <summary>The rules of the bot aggregate and its value objects, on the real repository.</summary>
[Collection("Module")]
public class BotRulesTests(ModuleFixture fixture)
{
    /// <summary>
    /// Builds a valid Ollama text bot from the fixture's repository and encryption service. Only
    /// the two names vary, so each test can make one of them invalid.
    /// </summary>
    private Bot NewBot(string displayName, string systemName) =>
        Bot.Create(fixture.Get<IBotRepository>(), fixture.Get<IEncryptionService>(), displayName, systemName, "key",
            AIChatProvider.Ollama, "llama3", "http://127.0.0.1:1/", BotType.TextGeneration);

    [Fact]
    public void Create_rejects_a_blank_display_name_and_a_system_name_with_spaces()
    {
        // A display name made only of spaces counts as blank.
        var blank = Assert.Throws<DomainException>(() => NewBot("  ", ModuleFixture.Unique("Bot")));
        Assert.Equal("The Display name field is required.", blank.Message);

        // A space is refused in a system name.
        var spaces = Assert.Throws<DomainException>(() => NewBot(ModuleFixture.Unique("Bot"), "has spaces"));
        Assert.Equal("System name can contain only letters, digits and underscores.", spaces.Message);
    }

    [Fact]
    public async Task Only_one_bot_can_be_assigned_to_the_widget()
    {
        var repository = fixture.Get<IBotRepository>();
        var first = NewBot(ModuleFixture.Unique("Bot"), ModuleFixture.Unique("Bot"));
        var second = NewBot(ModuleFixture.Unique("Bot"), ModuleFixture.Unique("Bot"));
        await repository.AddAsync(first);
        await repository.AddAsync(second);

        // The final true is the widget flag, as the refusal for the second bot with the same
        // arguments shows. The repository is passed so the rule can look at other bots.
        first.UpdateAccessControl(repository, false, null, 0, 0, 0, false, 0, BotAccessStatus.Active, false, true);
        // The assignment has to be saved before the second bot's check can see it.
        await repository.UpdateAsync(first);
        try
        {
            var error = Assert.Throws<DomainException>(() =>
                second.UpdateAccessControl(repository, false, null, 0, 0, 0, false, 0, BotAccessStatus.Active, false, true));
            Assert.Equal("Only one bot can be assigned to the widget.", error.Message);

            // The holder itself may save its widget setting again.
            first.UpdateAccessControl(repository, false, 8000, 0, 0, 0, false, 0, BotAccessStatus.Active, false, true);
        }
        finally
        {
            // Deleting the first bot frees the widget even when an assertion above fails.
            await repository.DeleteAsync(first.Id);
        }
    }

    [Fact]
    public void Access_control_rejects_negative_limits_and_credits_without_authentication()
    {
        // A per-hour limit of -1 is refused.
        Assert.Equal("Max requests per hour must be at least 0.",
            Assert.Throws<DomainException>(() => AccessControl.Create(false, null, 0, -1, 0, false, 0, BotAccessStatus.Active, false, false)).Message);
        // Negative free credits are refused even when authentication and credits are both on.
        Assert.Equal("Free credits must be at least 0.",
            Assert.Throws<DomainException>(() => AccessControl.Create(true, null, 0, 0, 0, true, -5, BotAccessStatus.Active, false, false)).Message);
        // Requiring credit without requiring authentication is refused; only the exception type is
        // checked.
        Assert.Throws<DomainException>(() => AccessControl.Create(false, null, 0, 0, 0, true, 0, BotAccessStatus.Active, false, false));
        // The same flags with authentication on, and non-negative limits, are accepted.
        Assert.True(AccessControl.Create(true, 4000, 10, 5, 1, true, 3, BotAccessStatus.Active, false, false).RequiresCredit);
    }

    [Fact]
    public void LLM_parameters_require_a_model_name_and_a_key()
    {
        Assert.Equal("The Model name field is required.",
            Assert.Throws<DomainException>(() => LLMParameters.Create("cipher", AIChatProvider.Ollama, " ", "http://x/")).Message);
        // An empty key argument is refused, without pinning the message.
        Assert.Throws<DomainException>(() => LLMParameters.Create("", AIChatProvider.Ollama, "llama3", "http://x/"));
        // The optional temperature is kept as given.
        Assert.Equal(0.5f, LLMParameters.Create("cipher", AIChatProvider.Ollama, "llama3", "http://x/", temperature: 0.5f).Temperature);
    }
}
