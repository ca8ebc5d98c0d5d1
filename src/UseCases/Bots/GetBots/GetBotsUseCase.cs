/*
 * Lists every bot the repository returns as DTOs, then fills each DTO with usage counts from the
 * chat repository and the display name of its linked embedding.
 */
using MediatR;
using AutoMapper;
using Microsoft.Extensions.Logging;

using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Application.Queries;

using GetBotDto = SeldeLia.DevKit.AIChatBot.Dtos.Bots.GetBotDto;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBots;

internal class GetBotsUseCase : BaseQueryHandler,
    IRequestHandler<GetBotsRequest, IEnumerable<GetBotDto>>
{
    private readonly IBotRepository _botRepository;

    private readonly IChatRepository _chatRepository;

    private readonly IEmbeddingRepository _embeddingRepository;

    public GetBotsUseCase(IMapper mapper, IBotRepository botRepository, ILogger<GetBotsUseCase> logger, IChatRepository chatRepository, IEmbeddingRepository embeddingRepository) : base(mapper, logger)
    {
        _botRepository = botRepository;
        _chatRepository = chatRepository;
        _embeddingRepository = embeddingRepository;
    }

    public async Task<IEnumerable<GetBotDto>> Handle(GetBotsRequest request, CancellationToken cancellationToken)
    {
        var bots = await _botRepository.GetListAsync();

        var botsDto = _mapper.Map<IEnumerable<GetBotDto>>(bots);

        // Each bot costs three chat repository calls plus at most one embedding lookup, all
        // awaited one after another; with 5 bots that makes 15 count queries and up to 5 lookups.
        foreach (var bot in botsDto)
        {
            bot.UsersCount = await _chatRepository.GetUsersCountByBotId(bot.Id);
            bot.ChatsCount = await _chatRepository.GetChatsCountByBotId(bot.Id);
            bot.MessagesCount = await _chatRepository.GetMessagesCountByBotId(bot.Id);
            bot.EmbeddingDisplayName = await GetEmbeddingDisplayName(bot.EmbeddingId);
        }

        return botsDto;
    }

    /// <summary>
    /// Returns an empty string when the embedding id is null, empty or whitespace, or when no
    /// embedding exists for that id, so these cases show as blank instead of failing the whole
    /// list.
    /// </summary>
    private async Task<string> GetEmbeddingDisplayName(string embeddingId)
    {
        if (embeddingId.IsNullOrEmptyOrWhiteSpace())
            return string.Empty;

        var embedding = await _embeddingRepository.GetByIdAsync(embeddingId);

        if (embedding is null)
            return string.Empty;

        return embedding.DisplayName;
    }
}
