using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a knowledge base is removed.
/// </summary>
public record EmbeddingRemoved(
    string EmbeddingId,
    string DisplayName,
    string SystemName) : IDomainEvent;
