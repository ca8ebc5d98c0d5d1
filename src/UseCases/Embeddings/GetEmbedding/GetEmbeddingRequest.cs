/*
 * Query for one knowledge base by its id, answered with a GetEmbeddingDto. The optional query
 * options go to the base query.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.GetEmbedding;

internal class GetEmbeddingRequest : BaseQuery<GetEmbeddingDto>
{
    public GetEmbeddingRequest(string id, QueryOptions? options = null) : base(options)
    {
        Id = id;
    }

    public string Id { get; set; }
}
