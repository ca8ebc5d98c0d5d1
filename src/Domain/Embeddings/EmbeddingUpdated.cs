using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a knowledge base is updated.
/// </summary>
public record EmbeddingUpdated(
    string EmbeddingId,
    string DisplayName,
    string SystemName) : IDomainEvent;
