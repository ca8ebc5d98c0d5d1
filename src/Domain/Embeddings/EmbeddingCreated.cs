using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a knowledge base is created.
/// </summary>
public record EmbeddingCreated(
    string EmbeddingId,
    string DisplayName,
    string SystemName) : IDomainEvent;
