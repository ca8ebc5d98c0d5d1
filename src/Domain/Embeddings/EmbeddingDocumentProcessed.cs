using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

/// <summary>
/// Raised when a document is embedded and its chunks stored.
/// </summary>
public record EmbeddingDocumentProcessed(
    string EmbeddingId,
    string DisplayName,
    string SystemName,
    string DocumentId) : IDomainEvent;
