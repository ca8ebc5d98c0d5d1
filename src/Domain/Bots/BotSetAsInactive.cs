using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot is set as inactive.
/// </summary>
public record BotSetAsInactive(
    string BotId,
    string SystemName,
    AIChatProvider Provider) : IDomainEvent;
