/*
 * Covers how credits enter and leave a user's balance. Purchases arrive as platform integration
 * events published through the request dispatcher. The amount and expiry are read from each
 * event's string dictionary, and the plan is looked up in the fixture's plan catalog. Usage
 * entries are added straight to the credit repository. The tests then read balances, per-bot
 * groups, single credits and searches, and the theory checks how the calculator rounds.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.AIChatBot.Services.Credits;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Domain;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Contracts.IntegrationEvents;
using SeldeLia.DevKit.Platform;

namespace AIChatBot.Tests;

/// <summary>The credit jobs: purchases from the platform's events, balances, lookups and searches.</summary>
[Collection("Module")]
public class CreditJobTests(ModuleFixture fixture)
{
    private ICreditService Credits => fixture.Get<ICreditService>();

    /// <summary>
    /// The assertions that follow each awaited publish expect the handlers' credits to be saved by
    /// then.
    /// </summary>
    private Task Publish(MediatR.INotification notification) => fixture.Get<IRequestDispatcher>().PublishEvent(notification);

    [Fact]
    public async Task Subscriptions_and_product_orders_grant_credits_that_expire()
    {
        var user = ModuleFixture.Unique("user");
        // The email lets the search term match this user and appears on the search results.
        fixture.Get<UserDirectory>().Add(user, user + "@example.com");
        var plans = fixture.Get<PlanCatalog>();
        plans.Add(new GetPlanContractDto { Id = "product-" + user, DisplayName = "Credit pack", Type = PlanType.Product });
        plans.Add(new GetPlanContractDto { Id = "monthly-" + user, DisplayName = "Monthly", Type = PlanType.Subscription });

        // The subscription ends in 30 days and grants 20 credits.
        await Publish(new SubscriptionCreated(user, "sub-" + user, "monthly-" + user, DateTime.UtcNow.AddDays(30), new() { ["Credits"] = "20" }));
        // This renewal is dated a day in the past, so its 7 credits do not count toward the
        // balance.
        await Publish(new SubscriptionRenewed(user, "sub-" + user, "monthly-" + user, DateTime.UtcNow.AddDays(-1), new() { ["Credits"] = "7" }));
        // A product order takes its expiry from CreditsExpirationInDays, here 10 days from now.
        await Publish(new OrderConfirmed(user, "order-1", "product-" + user, new() { ["Credits"] = "5", ["CreditsExpirationInDays"] = "10" }));
        await Publish(new OrderConfirmed(user, "order-2", "monthly-" + user, new() { ["Credits"] = "100" }));
        await Publish(new OrderConfirmed(user, "order-3", "unknown-plan", new() { ["Credits"] = "100" }));
        // An amount that is not a number grants nothing, as the total of 25 shows.
        await Publish(new SubscriptionCreated(user, "sub-2", "monthly-" + user, DateTime.UtcNow.AddDays(30), new() { ["Credits"] = "many" }));

        // 20 + 5: the renewal has expired, the subscription plan's order and the unknown plan grant nothing.
        Assert.Equal(25m, (await Credits.GetUserCreditsAmount(user)).Value);

        var search = (await Credits.SearchCredits(new SearchCreditsInputDto { Term = user + "@example.com", TransactionType = CreditTransactionType.Purchase, SortOrder = SeldeLia.DevKit.Core.Helpers.SortOrder.Ascending })).Value;
        // Three purchase records are found: the 20 from the subscription, the 5 from the order,
        // and the expired renewal of 7, which still counts as a purchase.
        Assert.Equal(3, search.TotalRecords);
        var order = search.Items.Single(c => c.Purchase.OrderId == "order-1");
        Assert.Equal(("Credit pack", user + "@example.com", 5m), (order.Purchase.PlanDisplayName, order.UserEmail, order.Amount));
        // Compared by date only, since the stored time and the test's clock differ by the handling
        // delay.
        Assert.Equal(DateTime.UtcNow.AddDays(10).Date, order.Purchase.ExpireDateTime.DateTime.ToUniversalTime().Date);

        // A lookup by id returns the same purchase details as the search.
        var credit = (await Credits.GetCredit(order.Id)).Value;
        Assert.Equal(("order-1", "Credit pack"), (credit.Purchase.OrderId, credit.Purchase.PlanDisplayName));
    }

    [Fact]
    public async Task Credits_are_grouped_by_bot_and_summed_to_the_balance()
    {
        var user = ModuleFixture.Unique("user");
        var internalCredits = fixture.Get<IInternalCreditService>();
        // A purchase with no subscription id and no expiry.
        Assert.True((await internalCredits.PurchaseCredit(user, "", "order-9", "plan-9", 10m, null)).IsSuccess);
        var repository = fixture.Get<ICreditRepository>();
        await repository.AddAsync(Credit.UseCredit("bot-a", user, "chat", "m1", 1.5m, TokenType.Input, 10, 0, 0, 0));
        await repository.AddAsync(Credit.UseCredit("bot-a", user, "chat", "m2", 0.5m, TokenType.Output, 10, 0, 0, 0));
        await repository.AddAsync(Credit.UseCredit("bot-b", user, "chat", "m3", 3m, TokenType.Input, 10, 0, 0, 0));

        var groups = (await Credits.GetUserCreditsGroupedByBots(user)).Value.ToDictionary(g => g.BotId, g => g.Amount);
        // Purchases are grouped under an empty bot id, and uses count as negative amounts. For
        // bot-a, 1.5 + 0.5 gives -2.
        Assert.Equal(new Dictionary<string, decimal> { [""] = 10m, ["bot-a"] = -2m, ["bot-b"] = -3m }, groups);
        // The balance is 10 - 2 - 3 = 5.
        Assert.Equal(5m, (await Credits.GetUserCreditsAmount(user)).Value);
        // A null user id is refused with a field-required error.
        Assert.Equal("The UserId field is required.", Assert.Single((await internalCredits.PurchaseCredit(null!, "", "", "plan", 1m, null)).Errors));
    }

    [Fact]
    public async Task What_was_spent_from_an_expired_purchase_is_not_charged_again()
    {
        var user = ModuleFixture.Unique("user");
        var repository = fixture.Get<ICreditRepository>();
        // A 10-credit purchase, backdated to 11 days ago, that expired yesterday.
        await repository.AddAsync(ModuleFixture.MadeAt(Credit.PurchaseCredit(user, "", "plan-1", 10m, DateTime.UtcNow.AddDays(-1), "order-1"), DateTime.UtcNow.AddDays(-11)));
        // 8 credits spent 5 days ago, while that purchase was still valid.
        await repository.AddAsync(ModuleFixture.MadeAt(Credit.UseCredit("bot-a", user, "chat", "m1", 8m, TokenType.Input, 10, 0, 0, 0), DateTime.UtcNow.AddDays(-5)));
        Assert.True((await fixture.Get<IInternalCreditService>().PurchaseCredit(user, "", "order-2", "plan-1", 10m, null)).IsSuccess);

        // The balance is only the new 10. The 2 left on the expired purchase are lost, and the 8
        // spent earlier are not taken from the new purchase.
        Assert.Equal(10m, (await Credits.GetUserCreditsAmount(user)).Value);
        // The per-bot groups add up to the same 10 as the balance.
        Assert.Equal(10m, (await Credits.GetUserCreditsGroupedByBots(user)).Value.Sum(g => g.Amount));
    }

    /// <summary>
    /// Input is priced at 1000 tokens a credit and output at 500. So 1234 input tokens give 1.234,
    /// rounded up to 1.24. One output token gives 0.002, rounded up to 0.01. 1000 output tokens
    /// give exactly 2, and zero tokens give 0. The expected value is written as a double in the
    /// attribute and converted to decimal for the comparison.
    /// </summary>
    [Theory]
    [InlineData(1234, TokenType.Input, 1.24)]
    [InlineData(1, TokenType.Output, 0.01)]
    [InlineData(1000, TokenType.Output, 2)]
    [InlineData(0, TokenType.Input, 0)]
    public void Token_prices_round_credits_up_to_hundredths(int tokens, TokenType type, double expected) =>
        Assert.Equal((decimal)expected, fixture.Get<ICreditCalculator>().CalculateCredits(tokens, type, 1000, 500));
}
