/*
 * Applies an UpdateEmbeddingRequest to a stored embedding. The handler loads the embedding by id
 * and throws a not-found error if there is none. It then hands every new value, along with the
 * repository and encryption service, to the entity's Update method. Finally it saves with the
 * version that was read, publishes the entity's domain events and returns its id.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using MediatR;
using Microsoft.Extensions.Logging;


namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.UpdateEmbedding;

internal class UpdateEmbeddingUseCase(
    IEmbeddingRepository embeddingRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<UpdateEmbeddingUseCase> logger,
    IEncryptionService encryptionService
) : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<UpdateEmbeddingRequest, CommandResult>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;
    private readonly IEncryptionService _encryptionService = encryptionService;

    public async Task<CommandResult> Handle(UpdateEmbeddingRequest request, CancellationToken cancellationToken)
    {

        var embedding = await _embeddingRepository.GetByIdAsync(request.Id);
        if (embedding is null)
        {
            throw AIChatBotExceptions.EmbeddingNotFound(request.Id);
        }

        // The version is read before Update so the save can be checked against the version that
        // was loaded, not one Update may have set.
        var previousVersion = embedding.Version;

        embedding.Update(
            _embeddingRepository,
            _encryptionService,
            request.DisplayName,
            request.SystemName,
            request.ApiKey,
            request.Provider,
            request.ModelName,
            request.Dimension,
            request.MaxSimilarChunks,
            request.Endpoint,
            request.MinSimilarityScore,
            request.DistanceMetric);

        await _embeddingRepository.ConcurrencySafeUpdateAsync(embedding, previousVersion);

        // This runs only after the save returns. If the save throws, no events are published for
        // this update.
        PublishDomainEventsAsync(embedding.GetDomainEvents());

        // The result carries an empty message and the embedding's id.
        return CommandResult.Create("", embedding.Id);
    }

}
