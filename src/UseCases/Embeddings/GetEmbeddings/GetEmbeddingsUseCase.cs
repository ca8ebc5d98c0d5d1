/*
 * Answers GetEmbeddingsRequest by reading the list from the embedding repository and mapping each
 * entry to GetEmbeddingDto with AutoMapper.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.Application.Queries;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.GetEmbeddings;

internal class GetEmbeddingsUseCase(IMapper mapper, ILogger<GetEmbeddingsUseCase> logger, IEmbeddingRepository embeddingRepository) : BaseQueryHandler(mapper, logger), IRequestHandler<GetEmbeddingsRequest, IEnumerable<GetEmbeddingDto>>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;

    public async Task<IEnumerable<GetEmbeddingDto>> Handle(GetEmbeddingsRequest request, CancellationToken cancellationToken)
    {
        // An empty list from the repository maps to an empty sequence rather than an error.
        var embeddings = await _embeddingRepository.GetListAsync();
        return _mapper.Map<IEnumerable<GetEmbeddingDto>>(embeddings);
    }
}
