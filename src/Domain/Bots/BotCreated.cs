using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot is created.
/// </summary>
public record BotCreated(
    string BotId,
    string DisplayName,
    string SystemName,
    AIChatProvider Provider) : IDomainEvent;
