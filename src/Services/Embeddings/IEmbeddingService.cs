/*
 * Manages embeddings and the documents attached to them. It reads one embedding or all of them,
 * creates, updates and removes an embedding, and adds or removes a document, each result wrapped
 * in a Result.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Embeddings;

public interface IEmbeddingService
{
    Task<Result<GetEmbeddingDto>> GetEmbedding(string id);

    Task<Result<IEnumerable<GetEmbeddingDto>>> GetEmbeddings();

    Task<Result<CommandResult>> CreateEmbedding(CreateEmbeddingDto input);

    Task<Result<CommandResult>> UpdateEmbedding(string id, UpdateEmbeddingDto input);

    Task<Result<CommandResult>> RemoveEmbedding(string id);

    Task<Result<CommandResult>> AddDocument(AddDocumentDto input);

    /// <summary>
    /// A document is identified by its embedding's id together with its own id.
    /// </summary>
    Task<Result<CommandResult>> RemoveDocument(string embeddingId, string documentId);
}
