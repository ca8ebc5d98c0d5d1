using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

/// <summary>
/// Raised when a user buys credits.
/// </summary>
public record CreditPurchased(
    string CreditId,
    string UserId,
    decimal Amount,
    string BotId) : IDomainEvent;
