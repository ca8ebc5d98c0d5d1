/*
 * Tests the chat and credit repositories' queries directly against the database: rolling activity
 * windows, search with paging and sorting, per-day counts, credit balance and usage sums, and the
 * version check on update. Chats are built through the domain factory, and MadeAt backdates the
 * chat and each message before the single insert, so every query sees controlled timestamps.
 * Unique bot and user ids keep each test's rows apart from those of other tests sharing the
 * database.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.Core.Helpers;

namespace AIChatBot.Tests;

/// <summary>The repositories' queries against the MongoDB stand-in.</summary>
[Collection("Module")]
public class RepositoryQueryTests(ModuleFixture fixture)
{
    /// <summary>
    /// Static, so one moment is shared by every test in the class. All offsets are taken from it,
    /// while the repository measures its windows against its own clock.
    /// </summary>
    private static readonly DateTime Now = DateTime.UtcNow;

    /// <summary>
    /// Messages are added and backdated before AddAsync, because only the state at insert time is
    /// stored. The first message text goes into Chat.Create.
    /// </summary>
    private async Task<Chat> AddChat(string botId, string userId, DateTime madeAt, string first, params (string Text, MessageSender Sender, DateTime At)[] messages)
    {
        var chat = ModuleFixture.MadeAt(Chat.Create(botId, userId, first, UserAuthenticationState.Authenticated), madeAt);
        foreach (var (text, sender, at) in messages)
            ModuleFixture.MadeAt(chat.AddMessage(text, sender), at);
        await fixture.Get<IChatRepository>().AddAsync(chat);
        return chat;
    }

    [Fact]
    public async Task Activity_limits_count_chats_and_user_messages_in_each_window()
    {
        var repository = fixture.Get<IChatRepository>();
        var (bot, user) = (ModuleFixture.Unique("bot"), ModuleFixture.Unique("user"));
        // Minute window: the chat created 10 s ago plus the user message from 5 s ago makes 2, and
        // the bot reply is not counted. Hour window: the 30-minute-old message brings it to 3. Day
        // window: the 20-hour-old message and the second chat, created 3 h ago, bring it to 5. The
        // 3-day-old message falls outside every window.
        await AddChat(bot, user, Now.AddSeconds(-10), "recent chat",
            ("now", MessageSender.User, Now.AddSeconds(-5)), ("reply", MessageSender.Bot, Now.AddSeconds(-4)),
            ("half an hour ago", MessageSender.User, Now.AddMinutes(-30)), ("yesterday", MessageSender.User, Now.AddHours(-20)));
        await AddChat(bot, user, Now.AddHours(-3), "older chat", ("old", MessageSender.User, Now.AddDays(-3)));
        // Same bot, different user, so this chat is excluded from every count above.
        await AddChat(bot, "someone else", Now, "not this user", ("hi", MessageSender.User, Now));

        Assert.Equal(2, await repository.CountUserChatsAndMessagesInLastMinute(user, bot));
        Assert.Equal(3, await repository.CountUserChatsAndMessagesInLastHour(user, bot));
        Assert.Equal(5, await repository.CountUserChatsAndMessagesInLastDay(user, bot));
    }

    [Fact]
    public async Task Chat_search_filters_sorts_and_pages_with_a_matching_count()
    {
        var repository = fixture.Get<IChatRepository>();
        var bot = ModuleFixture.Unique("bot");
        for (var i = 0; i < 5; i++)
            await AddChat(bot, "u" + i, Now.AddDays(-i), $"question number {i}");
        await AddChat(bot, "u9", Now.AddDays(-30), "too old question");

        var from = Now.AddDays(-10);
        // The upper-case term still matches, so the search ignores case. Page 2 with 2 per page,
        // newest first, gives chats 2 and 3.
        var page2 = (await repository.SearchAsync("QUESTION", bot, 2, 2, SortOrder.Descending, from, null)).ToList();
        Assert.Equal(["question number 2", "question number 3"], page2.Select(c => c.Preview));
        Assert.Equal(5, await repository.CountAsync("question", bot, from, null));
        // With no term and oldest first, the first single-item page is chat 4, the oldest inside
        // the date range.
        Assert.Equal("question number 4", (await repository.SearchAsync(null, bot, 1, 1, SortOrder.Ascending, from, null)).Single().Preview);
        // These bot-wide counts ignore the date range, so the too-old chat is counted too: 6 chats
        // from 6 different users.
        Assert.Equal(6, await repository.CountByBotId(bot));
        Assert.Equal(6, await repository.GetUsersCountByBotId(bot));
    }

    [Fact]
    public async Task Chats_and_messages_are_counted_per_day()
    {
        var repository = fixture.Get<IChatRepository>();
        var bot = ModuleFixture.Unique("bot");
        var day = new DateTime(2026, 3, 10, 12, 0, 0, DateTimeKind.Utc);
        // Chat a has m1 on the first day and m2 the next day. Chat b is created five hours after
        // a, still on the same date.
        await AddChat(bot, "u1", day, "a", ("m1", MessageSender.User, day), ("m2", MessageSender.Bot, day.AddDays(1)));
        await AddChat(bot, "u2", day.AddHours(5), "b", ("m3", MessageSender.User, day.AddDays(1)));
        await AddChat(bot, "u3", day.AddDays(2), "c");

        // The range runs from midnight to one tick before the next midnight. Chats a and b fall
        // inside, while c, two days later, does not.
        var chats = await repository.GetChatsCountByDay("", bot, day.Date, day.Date.AddDays(1).AddTicks(-1));
        Assert.Equal(new Dictionary<DateTime, long> { [day.Date] = 2 }, chats);
        // An empty user id gives counts over all users. The keys are midnight dates, and days
        // without messages are absent, so the result is 1 on the first day and 2 on the second.
        var messages = await repository.GetMessagesCountByDay("", bot, day.Date, day.Date.AddDays(3));
        Assert.Equal(new Dictionary<DateTime, long> { [day.Date] = 1, [day.Date.AddDays(1)] = 2 }, messages);
        // Bot replies count here, which gives 3. The per-user count for u2 sees only m3.
        Assert.Equal(3, await repository.GetMessagesCountByBotId(bot));
        Assert.Equal(1, await repository.GetUserMessagesCountByBotId("u2", bot));
    }

    [Fact]
    public async Task Credit_balance_search_and_daily_usage_follow_the_ledger()
    {
        var repository = fixture.Get<ICreditRepository>();
        var (user, bot) = (ModuleFixture.Unique("user"), ModuleFixture.Unique("bot"));
        var day = new DateTime(2026, 5, 1, 9, 0, 0, DateTimeKind.Utc);
        // One purchase is still valid and one expired a day ago. Only the valid one should add to
        // the balance.
        await repository.AddAsync(Credit.PurchaseCredit(user, "sub-1", "plan-1", 10m, DateTime.UtcNow.AddDays(30), ""));
        await repository.AddAsync(Credit.PurchaseCredit(user, "sub-0", "plan-1", 50m, DateTime.UtcNow.AddDays(-1), ""));
        await repository.AddAsync(Credit.GrantFreeCredit(user, 2m));
        await repository.AddAsync(ModuleFixture.MadeAt(Credit.UseCredit(bot, user, "chat-1", "msg-1", 1.25m, TokenType.Input, 10, 0, 0, 0), day));
        await repository.AddAsync(ModuleFixture.MadeAt(Credit.UseCredit(bot, user, "chat-1", "msg-2", 0.5m, TokenType.Output, 5, 0, 0, 0), day.AddHours(2)));

        // The balance is 10 plus 2 free, minus 1.25 and 0.5 used, which gives 10.25. The expired
        // 50 is not counted.
        Assert.Equal(10.25m, await repository.GetUserCreditsAmount(user));
        Assert.True(await repository.FreeCreditsIsAlreadyGranted(user, null!));
        Assert.False(await repository.FreeCreditsIsAlreadyGranted(ModuleFixture.Unique("user"), null!));
        Assert.Equal("msg-2", (await repository.GetByMessageId("msg-2"))!.Usage.MessageId);

        Assert.Equal(2, await repository.CountAsync(user, CreditTransactionType.Usage, null, null));
        // Only purchases come back, not the free grant, in the order they were added: sub-1, then
        // sub-0.
        var purchases = await repository.SearchAsync(user, CreditTransactionType.Purchase, 1, 10, SortOrder.Ascending, null, null);
        Assert.Equal(["sub-1", "sub-0"], purchases.Select(c => c.Purchase.SubscriptionId));

        // Both usages fall on the same day, two hours apart. So there is one day with a count of 2
        // and a sum of 1.75, and the empty bot id sums over all bots.
        Assert.Equal(new Dictionary<DateTime, long> { [day.Date] = 2 }, await repository.GetCreditUsageCountByDay(user, bot, day.Date, day.Date.AddDays(1)));
        Assert.Equal(new Dictionary<DateTime, decimal> { [day.Date] = 1.75m }, await repository.GetCreditUsageSumByDay(user, "", day.Date, day.Date.AddDays(1)));
    }

    [Fact]
    public async Task A_save_from_a_stale_read_is_refused_and_events_are_not_stored()
    {
        var repository = fixture.Get<IChatRepository>();
        // Freshly loaded copies carry no domain events, so the events raised when the chat was
        // created were not stored with it.
        var chat = await AddChat("bot", "user", Now, "first");
        var first = (await repository.GetByIdAsync(chat.Id))!;
        var second = (await repository.GetByIdAsync(chat.Id))!;
        Assert.Empty(first.GetDomainEvents());

        first.AddMessage("one", MessageSender.User);
        // The version passed is the one each copy was read with. After the first save it no longer
        // matches the stored record, so the second save fails.
        await repository.ConcurrencySafeUpdateAsync(first, first.Version);
        second.AddMessage("two", MessageSender.User);
        var refused = await Assert.ThrowsAsync<SeldeLia.DevKit.Domain.Exceptions.DomainException>(() => repository.ConcurrencySafeUpdateAsync(second, second.Version));
        Assert.Equal("The record was changed by someone else. Please reload it and try again.", refused.Message);
        // Only "one" is stored. The refused save wrote nothing, and the text passed to Chat.Create
        // is not among Messages.
        Assert.Equal(["one"], (await repository.GetByIdAsync(chat.Id))!.Messages.Select(m => m.Content));
    }
}
