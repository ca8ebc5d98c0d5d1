using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

/// <summary>
/// Raised when credits are spent on an exchange.
/// </summary>
public record CreditUsed(
    string CreditId,
    string UserId,
    decimal Amount,
    string BotId) : IDomainEvent;
