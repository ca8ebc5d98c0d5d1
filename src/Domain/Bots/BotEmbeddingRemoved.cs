using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot's knowledge base is detached.
/// </summary>
public record BotEmbeddingRemoved(
    string BotId,
    string SystemName) : IDomainEvent;
