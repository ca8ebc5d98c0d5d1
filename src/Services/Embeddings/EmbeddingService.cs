/*
 * Exposes embedding operations to callers by turning each method's arguments into a request object
 * and handing it to the inherited _requestDispatcher, returning whatever Result it produces.
 * Writes (add or remove a document; create, update or remove an embedding) go through SendCommand
 * and yield a CommandResult, while reads go through SendQuery and yield embedding DTOs. No method
 * validates input or keeps state of its own; the work happens in the handlers the dispatcher
 * routes each request to.
 */
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.AddDocument;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.CreateEmbedding;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.GetEmbedding;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.GetEmbeddings;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.RemoveDocument;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.RemoveEmbedding;
using SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.UpdateEmbedding;

namespace SeldeLia.DevKit.AIChatBot.Services.Embeddings;

internal class EmbeddingService : ApplicationService, IEmbeddingService
{
    /// <summary>
    /// The dispatcher goes straight to the ApplicationService base, which exposes it as
    /// _requestDispatcher to every method below.
    /// </summary>
    public EmbeddingService(IRequestDispatcher requestDispatcher) : base(requestDispatcher)
    {
    }

    public async Task<Result<CommandResult>> AddDocument(AddDocumentDto input)
    {
        // DTO values are copied positionally into the request constructor, so reordering
        // parameters of the same type on either side would swap values without a compile error.
        return await _requestDispatcher.SendCommand(new AddDocumentRequest(input.EmbeddingId, input.FileName, input.ChunkSizeInTokens, input.FileBytes, input.Title));
    }

    public async Task<Result<CommandResult>> CreateEmbedding(CreateEmbeddingDto input)
    {
        // The nine DTO values map in order onto CreateEmbeddingRequest's parameters, with ApiKey
        // passed through unchanged.
        return await _requestDispatcher.SendCommand(new CreateEmbeddingRequest(input.DisplayName,
                                                                               input.SystemName,
                                                                               input.ApiKey,
                                                                               input.Provider,
                                                                               input.ModelName,
                                                                               input.Dimension,
                                                                               input.DistanceMetric,
                                                                               input.MaxSimilarChunks,
                                                                               input.MinSimilarityScore));
    }

    public async Task<Result<GetEmbeddingDto>> GetEmbedding(string id)
    {
        // The id is forwarded as given; any empty or unknown id is handled by the query handler
        // and comes back inside the Result.
        return await _requestDispatcher.SendQuery(new GetEmbeddingRequest(id));
    }

    public async Task<Result<IEnumerable<GetEmbeddingDto>>> GetEmbeddings()
    {
        // No filter is sent, so the handler alone decides which embeddings come back.
        return await _requestDispatcher.SendQuery(new GetEmbeddingsRequest());
    }

    public async Task<Result<CommandResult>> RemoveDocument(string embeddingId, string documentId)
    {
        // Both ids are forwarded, embedding first, matching RemoveDocumentRequest's parameter
        // order.
        return await _requestDispatcher.SendCommand(new RemoveDocumentRequest(embeddingId, documentId));
    }

    public async Task<Result<CommandResult>> RemoveEmbedding(string id)
    {
        return await _requestDispatcher.SendCommand(new RemoveEmbeddingRequest(id));
    }

    public async Task<Result<CommandResult>> UpdateEmbedding(string id, UpdateEmbeddingDto input)
    {
        // The route id comes first, followed by the DTO values; unlike CreateEmbedding, this call
        // also forwards input.Endpoint, placed between MaxSimilarChunks and MinSimilarityScore.
        return await _requestDispatcher.SendCommand(new UpdateEmbeddingRequest(id,
                                                                               input.DisplayName,
                                                                               input.SystemName,
                                                                               input.ApiKey,
                                                                               input.Provider,
                                                                               input.ModelName,
                                                                               input.Dimension,
                                                                               input.DistanceMetric,
                                                                               input.MaxSimilarChunks,
                                                                               input.Endpoint,
                                                                               input.MinSimilarityScore));
    }
}
