namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBotBySubscriptionId;

/// <summary>
/// A bot as one user sees it: the user's chats and messages with the bot, and the user's credits.
/// </summary>
internal class GetUserBotUseCase(
    IMapper mapper,
    IBotRepository botRepository,
    IChatRepository chatRepository,
    ICreditRepository creditRepository,
    ILogger<GetUserBotUseCase> logger)
    : BaseQueryHandler(mapper, logger),
      IRequestHandler<GetUserBotRequest, GetUserBotDto>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly ICreditRepository _creditRepository = creditRepository;

    public async Task<GetUserBotDto> Handle(GetUserBotRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.BotId);
        }

        // Credits belong to the user, not to a bot, so every bot shows the user's whole balance.
        return new GetUserBotDto
        {
            BotId = bot.Id,
            BotDisplayName = bot.DisplayName,
            BotSystemName = bot.SystemName,
            BotRequiresCredit = bot.AccessControl.RequiresCredit,
            ChatsCount = await _chatRepository.GetUserChatsCountByBotId(request.UserId, bot.Id),
            MessagesCount = await _chatRepository.GetUserMessagesCountByBotId(request.UserId, bot.Id),
            Credits = await _creditRepository.GetUserCreditsAmount(request.UserId)
        };
    }
}
