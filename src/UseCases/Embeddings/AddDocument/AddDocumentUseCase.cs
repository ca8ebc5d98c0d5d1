/*
 * Adds a document entry to an existing knowledge base and hands the file to an EmbedDocumentJob
 * run in the background. The handler loads the embedding, adds the document and saves the
 * embedding against the version it read at the start. It then publishes events, and only after
 * that does it enqueue the job with the file bytes and chunk size. It returns the new document's
 * id.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.AIChatBot.Infrastructure;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using Hangfire;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.AddDocument;

internal class AddDocumentUseCase(IRequestDispatcher requestDispatcher,
    ILogger<AddDocumentUseCase> logger,
    IEmbeddingRepository embeddingRepository,
    IBackgroundJobClient backgroundJobClient)
    : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<AddDocumentRequest, CommandResult>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;
    private readonly IBackgroundJobClient _backgroundJobClient = backgroundJobClient;

    public async Task<CommandResult> Handle(AddDocumentRequest request, CancellationToken cancellationToken)
    {
        var embedding = await _embeddingRepository.GetByIdAsync(request.EmbeddingId);
        if (embedding is null)
        {
            throw AIChatBotExceptions.EmbeddingNotFound(request.EmbeddingId);
        }

        // Captured before AddDocument, so the save is compared with the version as loaded rather
        // than one the change may have altered.
        var previousVersion = embedding.Version;
        var document = embedding.AddDocument(request.Title,
            request.FileName,
            request.ChunkSizeInTokens);

        await _embeddingRepository.ConcurrencySafeUpdateAsync(embedding, previousVersion);

        PublishDomainEventsAsync(embedding.GetDomainEvents());

        // Hangfire serializes these arguments into job storage, so the file bytes travel with the
        // job. If the update above throws, no job is queued.
        _backgroundJobClient.Enqueue<EmbedDocumentJob>(job => job.Execute(embedding.Id,
            document.Id,
            request.FileName,
            request.FileBytes,
            request.ChunkSizeInTokens));

        return CommandResult.Create(string.Empty, document.Id);
    }
}
