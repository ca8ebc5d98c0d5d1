using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a document could not be embedded.
/// </summary>
public record EmbeddingDocumentFailed(
    string EmbeddingId,
    string DisplayName,
    string SystemName,
    string DocumentId) : IDomainEvent;
