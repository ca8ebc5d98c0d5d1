/*
 * Removes a document from a knowledge base in two stores. First the embedding record is saved
 * against the version read at the start, then the document's chunks are deleted from the chunk
 * store. Domain events are published last and the embedding id is returned.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.RemoveDocument;

internal class RemoveDocumentUseCase(IEmbeddingRepository embeddingRepository, IRequestDispatcher requestDispatcher, ILogger<RemoveDocumentUseCase> logger, IChunkRepository chunkRepository) : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<RemoveDocumentRequest, CommandResult>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;
    private readonly IChunkRepository _chunkRepository = chunkRepository;

    public async Task<CommandResult> Handle(RemoveDocumentRequest request, CancellationToken cancellationToken)
    {
        Embedding? embedding = await _embeddingRepository.GetByIdAsync(request.EmbeddingId);

        if (embedding is null)
        {
            throw AIChatBotExceptions.EmbeddingNotFound(request.EmbeddingId);
        }

        // Read before RemoveDocument changes the aggregate, so the save is compared with the
        // version as loaded.
        var previousVersion = embedding.Version;

        embedding.RemoveDocument(request.DocumentId);

        // Throws if another writer saved the knowledge base after it was read, leaving the stored
        // record and its chunks unchanged.
        await _embeddingRepository.ConcurrencySafeUpdateAsync(embedding, previousVersion);
        // Chunks are addressed by the knowledge base's SystemName and the document id. This call
        // receives the cancellation token, unlike the repository calls above.
        await _chunkRepository.RemoveChunkByDocumentId(embedding.SystemName, request.DocumentId, cancellationToken);

        PublishDomainEventsAsync(embedding.GetDomainEvents());

        return CommandResult.Create(string.Empty, embedding.Id);
    }
}
