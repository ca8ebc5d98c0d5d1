using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot is set as active.
/// </summary>
public record BotSetAsActive(
    string BotId,
    string SystemName,
    AIChatProvider Provider) : IDomainEvent;
