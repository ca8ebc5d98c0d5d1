/*
 * Records one credit transaction for a user: a purchase, a free grant or a use by a bot. Callers
 * build it only through the three static factories. Each factory picks the transaction type and
 * fills in either the purchase detail or the usage detail. The private constructor puts defaults
 * in place of the missing detail and runs the policy check. It then adds the domain event that
 * matches the type and records the change on the aggregate root.
 */
using SeldeLia.DevKit.Domain.Entities;
using SeldeLia.DevKit.Domain.Events;


namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public sealed class Credit : AggregateRoot
{
    private Credit(
        string botId,
        string userId,
        decimal amount,
        CreditTransactionType transactionType,
        CreditPurchase? purchase,
        CreditUsage? usage)
    {
        BotId = botId;
        UserId = userId;
        Amount = amount;
        TransactionType = transactionType;
        // After construction Purchase and Usage are never null. A usage credit gets a default
        // purchase, and purchase and grant credits get a default usage.
        Purchase = purchase ?? CreditPurchase.CreateDefault();
        Usage = usage ?? CreditUsage.CreateDefault();

        // Every property is set before the event step because the events read UserId, Amount and
        // BotId; moving this call above the assignments would raise events with empty values.
        CheckPolicies();
        AddDomainEventAndTrackChanges();
    }

    #region Identification
    public string BotId { get; private set; }
    public string UserId { get; private set; }
    #endregion

    #region Properties
    public decimal Amount { get; private set; }
    public CreditTransactionType TransactionType { get; private set; }
    public CreditPurchase Purchase { get; private set; }
    public CreditUsage Usage { get; private set; }
    #endregion

    public static Credit PurchaseCredit(
        string userId,
        string? subscriptionId,
        string? planId,
        decimal amount,
        DateTime? expiresAtUtc,
        string orderId)
    {
        var purchase = CreditPurchase.Create(subscriptionId, orderId, planId, expiresAtUtc);
        // Purchases and free grants have no bot, so BotId stays null here; the event step sends an
        // empty string in its place.
        return new Credit(null, userId, amount, CreditTransactionType.Purchase, purchase, null);
    }
    
    public static Credit GrantFreeCredit(
        string userId,
        decimal amount)
    {
        return new Credit(null, userId, amount, CreditTransactionType.GrantFree, null, null);
    }
    
    public static Credit UseCredit(
        string botId,
        string userId,
        string chatId,
        string messageId,
        decimal amount,
        TokenType tokenType,
        int messageTokens,
        int historyTokens,
        int promptTokens,
        int embeddingTokens)
    {
        // The four token counts are grouped into one Tokenization and tied to the chat and message
        // ids. Only usage credits carry this detail.
        var tokenization = Tokenization.Create(tokenType, messageTokens, historyTokens, promptTokens, embeddingTokens);
        var usage = CreditUsage.Create(chatId, messageId, tokenization);
        return new Credit(botId, userId, amount, CreditTransactionType.Usage, null, usage);
    }
    

    #region Domain

    #region Invariants
    protected override void CheckInvariants()
    {
    }

    #endregion

    #region Policies

    private void CheckPolicies()
    {
    }

    #endregion


    #region Domain Events

    private void AddDomainEventAndTrackChanges()
    {
        // Each of the three types adds one event and records that event's name with TrackChange.
        // Any other TransactionType adds neither.
        switch (TransactionType)
        {
            case CreditTransactionType.Purchase:
                AddDomainEvent(new CreditPurchased(Id, UserId, Amount, BotId ?? ""));
                TrackChange(nameof(CreditPurchased));
                break;
            case CreditTransactionType.GrantFree:
                AddDomainEvent(new FreeCreditGranted(Id, UserId, Amount, BotId ?? ""));
                TrackChange(nameof(FreeCreditGranted));
                break;
            case CreditTransactionType.Usage:
                AddDomainEvent(new CreditUsed(Id, UserId, Amount, BotId ?? ""));
                TrackChange(nameof(CreditUsed));
                break;
        }
    }

    #endregion
    #endregion
}
