using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a document is removed from a knowledge base.
/// </summary>
public record EmbeddingDocumentRemoved(
    string EmbeddingId,
    string DisplayName,
    string SystemName,
    string DocumentId) : IDomainEvent;
