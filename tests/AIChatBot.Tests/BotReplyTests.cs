/*
 * Follows a user message through the whole reply path. Helpers create a bot aimed at the
 * configured model server, apply access settings and open a chat. The tests then call
 * SendUserMessage and inspect the domain events recorded by the fixture's host, the stored
 * messages, the chat totals and the credit balances. Tests that need a paid reply first buy
 * credits through the internal credit service. The last test calls UseCredit directly, to show how
 * each bot's pricing turns fixed token counts into a charged amount.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.AIChatBot.Services.Bots;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.AIChatBot.Services.Credits;
using SeldeLia.DevKit.Domain.Events;
using Microsoft.Extensions.Configuration;

namespace AIChatBot.Tests;

/// <summary>Sending a user message: the bot's reply, its charge, and the access checks before it.</summary>
[Collection("Module")]
public class BotReplyTests(ModuleFixture fixture)
{
    private IBotService Bots => fixture.Get<IBotService>();
    private IChatService Chats => fixture.Get<IChatService>();
    /// <summary>
    /// The model server URL must be present in configuration. Each bot's endpoint is set to it, so
    /// replies come from that server.
    /// </summary>
    private string ModelServer => fixture.Get<IConfiguration>()["StandIns:ModelServerUrl"]!;

    /// <summary>
    /// Creation takes only the basic fields, so a second primary-info update sets the endpoint and
    /// the prices. The prices are 100 input tokens a credit, 10 output tokens a credit, and an
    /// optional flat price per request. Both that update and the access control must succeed before
    /// the id is returned.
    /// </summary>
    private async Task<string> CreateBot(AIChatProvider provider, BotType type, UpdateBotAccessControlDto access, decimal? creditsPerRequest = null)
    {
        var name = ModuleFixture.Unique("Bot");
        var id = (await Bots.CreateBot(new CreateBotDto { DisplayName = name, SystemName = name, ApiKey = "key", ModelName = "model", Provider = provider, BotType = type })).Value.EntityId;
        var update = await Bots.UpdatePrimaryInfo(id, new UpdateBotPrimaryInfoDto
        {
            DisplayName = name, SystemName = name, InputTokensPerCredit = 100, OutputTokensPerCredit = 10, CreditsPerRequest = creditsPerRequest,
            ApiKey = "key", ModelName = "model", Endpoint = ModelServer, Provider = provider, BotType = type
        });
        Assert.True(update.IsSuccess, string.Join(" ", update.Errors));
        Assert.True((await Bots.UpdateAccessControl(id, access)).IsSuccess);
        return id;
    }

    /// <summary>
    /// Authentication is always required. A per-minute limit of 0 does not block the sends in the
    /// tests that pass it.
    /// </summary>
    private static UpdateBotAccessControlDto Access(bool credit = true, int perMinute = 0, bool debug = false) =>
        new() { RequiresAuthentication = true, RequiresCredit = credit, MaxRequestsPerMinute = perMinute, DebugeMode = debug };

    /// <summary>
    /// The chat is opened as an authenticated user. Its first message content does not appear among
    /// the chat's messages, which hold only what SendUserMessage adds later.
    /// </summary>
    private async Task<string> CreateChat(string botId, string userId) =>
        (await Chats.CreateChat(new CreateChatDto { BotId = botId, UserId = userId, FirstMessageContent = "Hello", AuthenticationState = UserAuthenticationState.Authenticated })).Value.EntityId;

    /// <summary>
    /// The host records events from every test in the collection, so callers filter again by chat
    /// or user id.
    /// </summary>
    private IEnumerable<T> Events<T>() => fixture.Host.Events.All.OfType<T>();

    [Fact]
    public async Task A_text_bot_streams_its_reply_which_is_saved_and_charged()
    {
        var user = ModuleFixture.Unique("user");
        // The 10 credits are bought first so the credit check lets the message through.
        await fixture.Get<IInternalCreditService>().PurchaseCredit(user, "sub", "", "plan", 10m, null);
        var botId = await CreateBot(AIChatProvider.Ollama, BotType.TextGeneration, Access(debug: true));
        await Bots.CreatePrompt(new CreatePromptDto { BotId = botId, Content = "Be brief.", Title = "Brief", SystemName = "Brief", Order = 1, Type = PromptType.System, Status = PromptStatus.Active });
        var chatId = await CreateChat(botId, user);

        // The blank line in the content checks how line breaks come through the stream.
        var sent = await Chats.SendUserMessage(new SendMessageDto { ChatId = chatId, Content = "Where is the lighthouse?\n\nOn the cape?" });
        Assert.True(sent.IsSuccess, string.Join(" ", sent.Errors));

        // By the time the message is answered, the reply has been streamed, saved and charged; the
        // line breaks the model streams as chunks of their own stay in it.
        var completed = Events<BotStreamContentCompleted>().Single(e => e.ChatId == chatId);
        // The reply echoes the message and reports one system prompt and no context passages,
        // which matches the single active prompt created above.
        Assert.Equal("You said: \"Where is the lighthouse?\n\nOn the cape?\". I received 1 system prompt(s) and 0 context passage(s).", completed.Content);
        var chunks = Events<BotStreamContentReceived>().Where(e => e.ChatId == chatId).ToList();
        Assert.Contains(chunks, c => c.Content == "\n\n");
        // The last chunk's FullContent is the whole reply built up so far, so it equals the
        // completed content.
        Assert.Equal(completed.Content, chunks[^1].FullContent);

        var botMessage = Events<BotMessageReceived>().Single(e => e.ChatId == chatId);
        // The exchange is charged in two credit entries, whose amounts the totals below split into
        // input and output.
        Assert.Equal(2, Events<CreditUsed>().Count(c => c.UserId == user));
        var messages = (await Chats.GetChatMessages(chatId, user)).Value.ToList();
        Assert.Equal([(MessageSender.User, "Where is the lighthouse?\n\nOn the cape?"), (MessageSender.Bot, completed.Content)], messages.Select(m => (m.Sender, m.Content)));
        // The user message keeps the texts of the prompts that were sent with it.
        Assert.Equal(["Be brief."], messages[0].Prompts);

        // Input: 12 message and prompt tokens at 100 a credit, rounded up; output: 28 tokens at 10 a credit.
        var details = (await Chats.GetChatDetails(chatId)).Value;
        Assert.Equal((12, 28, 0.12m + 2.8m), (details.TotalInputTokens, details.TotalOutputTokens, details.TotalCredits));
        // The balance is 10 bought minus 0.12 + 2.8 = 2.92 charged, which leaves 7.08.
        Assert.Equal(10m - 2.92m, (await fixture.Get<ICreditService>().GetUserCreditsAmount(user)).Value);
        // The event's message id is the id of the saved bot reply, which is the second message in
        // the chat.
        Assert.Equal(botMessage.MessageId, messages[1].Id);
    }

    [Fact]
    public async Task An_image_bot_answers_with_an_image_charged_per_request()
    {
        var user = ModuleFixture.Unique("user");
        await fixture.Get<IInternalCreditService>().PurchaseCredit(user, "sub", "", "plan", 10m, null);
        // The bot has a flat price of 1.5 credits per request.
        var botId = await CreateBot(AIChatProvider.Google, BotType.ImageGeneration, Access(), creditsPerRequest: 1.5m);
        var chatId = await CreateChat(botId, user);

        Assert.True((await Chats.SendUserMessage(new SendMessageDto { ChatId = chatId, Content = "A lighthouse at dusk" })).IsSuccess);

        var reply = Events<BotMessageReceived>().Single(e => e.ChatId == chatId);
        // An image reply still completes the stream once for the chat.
        Assert.Single(Events<BotStreamContentCompleted>(), e => e.ChatId == chatId);
        // The image exchange also leaves two credit entries.
        Assert.Equal(2, Events<CreditUsed>().Count(c => c.UserId == user));
        var image = (await Chats.GetChatMessages(chatId, user)).Value.Single(m => m.Id == reply.MessageId).Attachments.Single();
        Assert.Equal(SeldeLia.DevKit.Contracts.Models.FileType.Image, image.FileType);
        // The attachment's URL is turned back into base64 by the file service and decoded to
        // bytes.
        var png = Convert.FromBase64String(await fixture.Get<SeldeLia.DevKit.Application.Services.IFileService>().GetBase64FromFileUrl(image.FileUrl));
        // The bytes must start with the PNG signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
        // 10 minus the flat 1.5 leaves 8.5, so the second entry charges nothing, just as the
        // per-request bot's input charge below is zero.
        Assert.Equal(8.5m, (await fixture.Get<ICreditService>().GetUserCreditsAmount(user)).Value);
    }

    [Fact]
    public async Task Messages_are_refused_without_credits_past_a_limit_or_from_anonymous_users()
    {
        var user = ModuleFixture.Unique("user");
        // This user has bought no credits, and the bot allows 2 requests a minute.
        var botId = await CreateBot(AIChatProvider.Ollama, BotType.TextGeneration, Access(perMinute: 2));
        var chatId = await CreateChat(botId, user);
        // With no purchase and no free credit, the first message is refused.
        Assert.Equal("You do not have enough credits for this request.", Assert.Single((await Chats.SendUserMessage(new SendMessageDto { ChatId = chatId, Content = "Hi" })).Errors));

        // The one-time free credit, whose amount the first bot sets, lets the message through.
        var demo = (await Bots.GetBotBySystemName("Demo")).Value.Id;
        // The DTO leaves every other field at its default, so the Demo bot's other access settings
        // are reset as well.
        await Bots.UpdateAccessControl(demo, new UpdateBotAccessControlDto { FreeCredits = 3 });
        try
        {
            Assert.True((await Chats.SendUserMessage(new SendMessageDto { ChatId = chatId, Content = "Hi" })).IsSuccess);
        }
        finally
        {
            // The free credits are withdrawn again even if the send fails, so other tests don't
            // get them.
            await Bots.UpdateAccessControl(demo, new UpdateBotAccessControlDto());
        }
        // This third send in the chat, made within the same minute, is refused by the per-minute
        // limit.
        Assert.Equal("You are sending requests too quickly. Please wait a minute and try again.",
            Assert.Single((await Chats.SendUserMessage(new SendMessageDto { ChatId = chatId, Content = "Again" })).Errors));

        // An unauthenticated chat on a bot that requires authentication.
        var anonymous = (await Chats.CreateChat(new CreateChatDto { BotId = botId, UserId = "visitor", FirstMessageContent = "Hi", AuthenticationState = UserAuthenticationState.Unauthenticated })).Value.EntityId;
        Assert.Equal("You must sign in to use this bot.", Assert.Single((await Chats.SendUserMessage(new SendMessageDto { ChatId = anonymous, Content = "Hi" })).Errors));
    }

    [Fact]
    public async Task Exchanges_are_charged_by_tokens_by_request_or_not_at_all()
    {
        var credits = fixture.Get<IInternalCreditService>();
        // Always passes the same four counts, which add up to 100, the token count the expected
        // charges are worked from. It then reads the amount of the credit entry that was saved.
        async Task<decimal> Charge(string botId, TokenType type, string chatId = "chat", string messageId = "message")
        {
            var used = await credits.UseCredit(messageId, chatId, botId, "payer", 10, 20, 30, 40, type);
            return (await fixture.Get<ICreditService>().GetCredit(used.Value.EntityId)).Value.Amount;
        }

        var free = await CreateBot(AIChatProvider.Ollama, BotType.TextGeneration, Access(credit: false));
        // A bot that requires no credit charges 0.
        Assert.Equal(0m, await Charge(free, TokenType.Output));

        // 100 input tokens at 100 a credit; 100 output tokens at 10 a credit.
        var byTokens = await CreateBot(AIChatProvider.Ollama, BotType.TextGeneration, Access());
        Assert.Equal((1m, 10m), (await Charge(byTokens, TokenType.Input), await Charge(byTokens, TokenType.Output)));

        var byRequest = await CreateBot(AIChatProvider.Ollama, BotType.TextGeneration, Access(), creditsPerRequest: 2m);
        // With a flat price, the input charge is 0 and the output charge carries the whole 2
        // credits.
        Assert.Equal((0m, 2m), (await Charge(byRequest, TokenType.Input), await Charge(byRequest, TokenType.Output)));

        var image = await CreateBot(AIChatProvider.Google, BotType.ImageGeneration, Access(), creditsPerRequest: 2m);
        var chatId = await CreateChat(image, "payer");
        // Adds a bot message with no attachment directly through the internal chat service.
        var textOnly = await fixture.Get<IInternalChatService>().AddBotMessage(new SendMessageDto { ChatId = chatId, Content = "No picture this time." });
        // The image bot's per-request price is not charged for a reply that carries no image.
        Assert.Equal(0m, await Charge(image, TokenType.Output, chatId, textOnly.Value.EntityId));
    }
}
