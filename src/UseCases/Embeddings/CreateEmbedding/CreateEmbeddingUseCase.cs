/*
 * Builds a knowledge-base record from a CreateEmbeddingRequest through Embedding.Create, stores it
 * and publishes its domain events. It returns the new embedding's id. The repository and the
 * encryption service are handed to Create along with the request values.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.CreateEmbedding;

internal class CreateEmbeddingUseCase(IEmbeddingRepository embeddingRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<CreateEmbeddingUseCase> logger,
    IEncryptionService encryptionService)
    : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<CreateEmbeddingRequest, CommandResult>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;
    private readonly IEncryptionService _encryptionService = encryptionService;

    public async Task<CommandResult> Handle(CreateEmbeddingRequest request, CancellationToken cancellationToken)
    {
        // Create takes dimension, max similar chunks, min score and then distance metric. This
        // differs from the request constructor's order, so positional edits here must follow
        // Create's signature.
        Embedding embedding = Embedding.Create(_embeddingRepository,
            _encryptionService,
            request.DisplayName,
            request.SystemName,
            request.ApiKey,
            request.Provider,
            request.ModelName,
            request.Dimension,
            request.MaxSimilarChunks,
            request.MinSimilarityScore,
            request.DistanceMetric);

        await _embeddingRepository.AddAsync(embedding);
        PublishDomainEventsAsync(embedding.GetDomainEvents());
        return CommandResult.Create(string.Empty, embedding.Id);
    }
}
