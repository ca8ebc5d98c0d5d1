/*
 * Deletes a knowledge base and what depends on it. The aggregate is marked removed, and each bot
 * returned for its id is detached and saved. Then the chunk collection named by SystemName is
 * removed and the record is deleted. The embedding's domain events are published last.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.RemoveEmbedding;

internal class RemoveEmbeddingUseCase(IEmbeddingRepository embeddingRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<RemoveEmbeddingUseCase> logger,
    IChunkRepository chunkRepository,
    IBotRepository botRepository) : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<RemoveEmbeddingRequest, CommandResult>
{
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;
    private readonly IChunkRepository _chunkRepository = chunkRepository;
    private readonly IBotRepository _botRepository = botRepository;

    public async Task<CommandResult> Handle(RemoveEmbeddingRequest request, CancellationToken cancellationToken)
    {
        Embedding? embedding = await _embeddingRepository.GetByIdAsync(request.EmbeddingId);

        if (embedding is null)
        {
            throw AIChatBotExceptions.EmbeddingNotFound(request.EmbeddingId);
        }

        // Called before any delete, so whatever events it raises are on the aggregate when they
        // are published at the end.
        embedding.Remove();
        // Bots are detached first. If a bot save throws, the collection and the record stay in
        // place, while bots already saved stay detached.
        await RemoveBotEmbedding(embedding.Id);
        _chunkRepository.RemoveCollection(embedding.SystemName);
        await _embeddingRepository.DeleteAsync(embedding.Id);
        PublishDomainEventsAsync(embedding.GetDomainEvents());

        return CommandResult.Create(string.Empty, embedding.Id);
    }

    private async Task RemoveBotEmbedding(string embeddingId)
    {
        var bots = await _botRepository.GetBotsByEmbeddingId(embeddingId);

        foreach (var bot in bots)
        {
            // Each bot's version is read before RemoveEmbedding so its save is checked against the
            // state as loaded. Events are published per bot right after its save.
            var previousVersion = bot.Version;

            bot.RemoveEmbedding();

            await _botRepository.ConcurrencySafeUpdateAsync(bot, previousVersion);

            PublishDomainEventsAsync(bot.GetDomainEvents());
        }
    }
}
