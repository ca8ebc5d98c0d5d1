/*
 * Exercises the settings, knowledge base and chat services end to end through the host, on the
 * Development seed data: a bot with system name Demo and five prompts, plus users whose email the
 * chat service resolves. Each test uses unique names or markers, so rows left by other tests in
 * the shared database do not break the asserts. The tests cover default settings and validation,
 * knowledge base create, update, list and remove, and chat creation, metadata, access checks,
 * search, insight and not-found errors.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.AIChatBot.Services.Bots;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.AIChatBot.Services.Embeddings;
using SeldeLia.DevKit.AIChatBot.Services.Settings;
using SeldeLia.DevKit.Contracts.Services;

namespace AIChatBot.Tests;

/// <summary>The settings, knowledge-base record and chat jobs, through the public services.</summary>
[Collection("Module")]
public class StorageJobTests(ModuleFixture fixture)
{
    /// <summary>
    /// Looks the bot up by system name first. If that returns no value, it falls back to scanning
    /// all bots.
    /// </summary>
    private async Task<string> DemoBotId() =>
        (await fixture.Get<IBotService>().GetBotBySystemName("Demo")).Value?.Id
        ?? (await fixture.Get<IBotService>().GetBots()).Value.Single(b => b.SystemName == "Demo").Id;

    [Fact]
    public async Task The_seeded_bot_is_named_for_other_modules()
    {
        var bots = (await fixture.Get<IBotService>().GetBots()).Value;
        var demo = bots.Single(b => b.SystemName == "Demo");
        Assert.Equal(5, demo.Prompts.Count());
        Assert.Equal("Demo", await fixture.Get<IBotAccessorService>().GetBotDisplayNameById(demo.Id));
    }

    [Fact]
    public async Task Settings_are_read_changed_and_toggled_per_user_and_bot()
    {
        var settings = fixture.Get<ISettingService>();
        var user = ModuleFixture.Unique("user");
        // A fresh user has no stored settings, so the defaults are returned, with en-US as the
        // language.
        var botId = (await fixture.Get<IBotService>().GetBots()).Value.First().Id;

        Assert.Equal("en-US", (await settings.Get(user, botId)).Value.Language);
        Assert.True((await settings.UpdateLanguageSetting(user, botId, "de-DE")).IsSuccess);
        Assert.True((await settings.UpdateThemeSetting(user, botId, ApplicationTheme.Light)).IsSuccess);
        // One toggle leaves AllowChatReview false, so its default for a new user is true.
        Assert.True((await settings.ToggleChatReviewSetting(user, botId)).IsSuccess);

        var stored = (await settings.Get(user, botId)).Value;
        Assert.Equal(("de-DE", ApplicationTheme.Light, false), (stored.Language, stored.Theme, stored.AllowChatReview));

        // An empty language is refused with a validation message, not stored.
        var blank = await settings.UpdateLanguageSetting(user, botId, "");
        Assert.False(blank.IsSuccess);
        Assert.Equal("The Language field is required.", Assert.Single(blank.Errors));
    }

    [Fact]
    public async Task Knowledge_base_records_are_created_updated_listed_and_removed()
    {
        var service = fixture.Get<IEmbeddingService>();
        var name = ModuleFixture.Unique("Kb");
        // The create DTO carries no Endpoint. The update below sets one and changes the display
        // name and the chunk limit.
        var created = await service.CreateEmbedding(new CreateEmbeddingDto
        {
            DisplayName = name, SystemName = name, ApiKey = "key", ModelName = "nomic", Provider = AIEmbeddingProvider.Ollama,
            Dimension = 256, MaxSimilarChunks = 3, MinSimilarityScore = 0.2f, DistanceMetric = DistanceMetric.Cosine
        });
        var id = created.Value.EntityId;

        var update = await service.UpdateEmbedding(id, new UpdateEmbeddingDto
        {
            DisplayName = name + " v2", SystemName = name, ApiKey = "key", ModelName = "nomic", Provider = AIEmbeddingProvider.Ollama,
            Dimension = 256, MaxSimilarChunks = 5, MinSimilarityScore = 0.4f, DistanceMetric = DistanceMetric.Cosine, Endpoint = "http://127.0.0.1:1/"
        });
        Assert.True(update.IsSuccess);
        var stored = (await service.GetEmbedding(id)).Value;
        Assert.Equal((name + " v2", 5, "http://127.0.0.1:1/"), (stored.DisplayName, stored.MaxSimilarChunks, stored.Endpoint));
        Assert.Contains((await service.GetEmbeddings()).Value, e => e.Id == id);

        Assert.True((await service.RemoveEmbedding(id)).IsSuccess);
        Assert.DoesNotContain((await service.GetEmbeddings()).Value, e => e.Id == id);
        // After removal the record is gone from the list, and a direct read fails.
        Assert.False((await service.GetEmbedding(id)).IsSuccess);
    }

    [Fact]
    public async Task Chats_are_created_read_searched_and_counted()
    {
        var chats = fixture.Get<IChatService>();
        var botId = await DemoBotId();
        var marker = ModuleFixture.Unique("topic");
        // The first message contains a line break and is longer than the preview allows.
        var created = await chats.CreateChat(new CreateChatDto
        {
            BotId = botId, UserId = "user-2", FirstMessageContent = "Tell me about line\nbreaks and long previews",
            AuthenticationState = UserAuthenticationState.Authenticated, Metadata = new() { ["page"] = "home" }
        });
        var chatId = created.Value.EntityId;
        Assert.True((await chats.UpdateChatMetadata(new UpdateChatMetadataDto { ChatId = chatId, Metadata = new() { ["topic"] = marker } })).IsSuccess);

        var chat = (await chats.GetChat(chatId)).Value;
        // In the preview the line break became a space, and the text was cut after "breaks" with "
        // ..." added. The display name and email come from the bot and user records, not from the
        // chat.
        Assert.Equal(("Tell me about line breaks ...", "Demo", "alan@example.com"), (chat.Preview, chat.BotDisplayName, chat.UserEmail));
        Assert.Equal(marker, chat.Metadata["topic"]);
        Assert.Equal(chatId, (await chats.GetChatDetails(chatId)).Value.Chat.Id);
        // The owner gets an empty list, so the first-message text is not returned as a message.
        // Any other user gets "Access denied.".
        Assert.Empty((await chats.GetChatMessages(chatId, "user-2")).Value);
        Assert.Equal("Access denied.", Assert.Single((await chats.GetChatMessages(chatId, "user-1")).Errors));

        Assert.Single((await chats.SearchUserChats(new SearchUserChatInputDto { UserId = "user-2", BotId = botId, Term = marker })).Value);
        // Search finds metadata values regardless of case. The unique marker makes exactly one
        // chat match.
        var byMetadata = (await chats.SearchChats(new SearchChatsInputDto { Term = marker.ToUpperInvariant() })).Value;
        Assert.Equal(chatId, Assert.Single(byMetadata.Items).Id);
        // Searching by the user's email with a large page size makes sure this chat appears among
        // that user's other chats.
        Assert.Contains((await chats.SearchChats(new SearchChatsInputDto { Term = "alan@example.com", RecordsPerPage = 100 })).Value.Items, c => c.Id == chatId);

        var today = DateTime.UtcNow.Date;
        // The range starts at yesterday's midnight and ends now, so the new-chat series holds two
        // points. The second one counts at least the chat made here.
        var insight = (await chats.GetChatInsightByDay(new SearchChatInsightInputDto { UserId = "user-2", BotId = botId, FromDateTime = today.AddDays(-1), ToDateTime = DateTime.UtcNow })).Value;
        var newChats = insight.Single(i => i.Type == ChatInsightType.NewChat).Data.ToList();
        Assert.Equal(2, newChats.Count);
        Assert.True(newChats[1].Value >= 1);

        // A well-formed id that matches no record gives a not-found error naming that id.
        var missing = await chats.GetChat("6b1f00000000000000000000");
        Assert.Equal("Chat '6b1f00000000000000000000' was not found.", Assert.Single(missing.Errors));
    }
}
