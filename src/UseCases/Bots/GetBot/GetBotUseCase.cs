/*
 * Answers a query for one bot by id. It loads the bot and throws a not-found exception when none
 * exists, then maps the bot to a DTO. It then fills in the user, chat and message counts from the
 * chat repository and the embedding's display name. These values are assigned after mapping, so
 * they replace anything the mapper put in those fields.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBot;

internal class GetBotRequest : BaseQuery<GetBotDto>
{
    public GetBotRequest(string id, QueryOptions? options = null) : base(options)
    {
        Id = id;
    }

    public string Id { get; set; }
}

internal class GetBotUseCase
    (IMapper mapper,
    IBotRepository botRepository,
    ILogger<GetBotUseCase> logger,
    IChatRepository chatRepository,
    IEmbeddingRepository embeddingRepository)
    : BaseQueryHandler(mapper, logger),
    IRequestHandler<GetBotRequest, GetBotDto>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly IEmbeddingRepository _embeddingRepository = embeddingRepository;

    public async Task<GetBotDto> Handle(GetBotRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.Id);

        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.Id);
        }

        var botDto = _mapper.Map<GetBotDto>(bot);

        // Each count is a separate repository call, and the calls are awaited one after another.
        botDto.UsersCount = await _chatRepository.GetUsersCountByBotId(bot.Id);
        botDto.ChatsCount = await _chatRepository.GetChatsCountByBotId(bot.Id);
        botDto.MessagesCount = await _chatRepository.GetMessagesCountByBotId(bot.Id);

        botDto.EmbeddingDisplayName = await GetEmbeddingDisplayName(bot.EmbeddingId);

        return botDto;
    }

    /// <summary>
    /// Gives an empty string, never null, when the bot has no usable embedding id or no embedding
    /// with that id is found.
    /// </summary>
    private async Task<string> GetEmbeddingDisplayName(string embeddingId)
    {
        if (embeddingId.IsNullOrEmptyOrWhiteSpace())
        {
            return string.Empty;
        }

        var embedding = await _embeddingRepository.GetByIdAsync(embeddingId);
        if (embedding is null)
        {
            return string.Empty;
        }

        return embedding.DisplayName;
    }
}
