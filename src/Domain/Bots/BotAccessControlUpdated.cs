using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot's access control changes.
/// </summary>
public record BotAccessControlUpdated(
    string BotId,
    string SystemName,
    AIChatProvider Provider) : IDomainEvent;
