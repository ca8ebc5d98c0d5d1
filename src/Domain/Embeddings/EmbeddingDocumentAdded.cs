using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a document is added to a knowledge base.
/// </summary>
public record EmbeddingDocumentAdded(
    string EmbeddingId,
    string DisplayName,
    string SystemName,
    string DocumentId) : IDomainEvent;
