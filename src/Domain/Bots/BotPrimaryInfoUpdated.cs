using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot's primary info is updated.
/// </summary>
public record BotPrimaryInfoUpdated(
    string BotId,
    string SystemName,
    AIChatProvider Provider) : IDomainEvent;
