/*
 * Query without a filter of its own for the list of knowledge bases, answered as GetEmbeddingDto
 * items. The options go to the base query.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.GetEmbeddings;

internal class GetEmbeddingsRequest : BaseQuery<IEnumerable<GetEmbeddingDto>>
{
    public GetEmbeddingsRequest(QueryOptions? options = null) : base(options)
    {
    }
}
