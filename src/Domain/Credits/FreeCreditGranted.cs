using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

/// <summary>
/// Raised when a user is granted the free credits.
/// </summary>
public record FreeCreditGranted(
    string CreditId,
    string UserId,
    decimal Amount,
    string BotId) : IDomainEvent;
