/*
 * Answers GetEmbeddingRequest by loading the embedding by id and mapping it to a GetEmbeddingDto
 * with AutoMapper. An unknown id raises EmbeddingNotFound instead of returning null.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Queries;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.GetEmbedding;

internal class GetEmbeddingUseCase(IMapper mapper, ILogger<GetEmbeddingUseCase> logger, IEmbeddingRepository embeddingRepository) : BaseQueryHandler(mapper, logger), IRequestHandler<GetEmbeddingRequest, GetEmbeddingDto>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;

    public async Task<GetEmbeddingDto> Handle(GetEmbeddingRequest request, CancellationToken cancellationToken)
    {
        Embedding? embedding = await _embeddingRepository.GetByIdAsync(request.Id);

        if (embedding is null)
        {
            throw AIChatBotExceptions.EmbeddingNotFound(request.Id);
        }

        // The result's shape depends on the AutoMapper map registered from Embedding to
        // GetEmbeddingDto.
        return _mapper.Map<GetEmbeddingDto>(embedding);
    }
}
