/*
 * Lists every bot for one user by loading all bots and sending one GetUserBot query per bot
 * through the mediator, in the repository's order.
 */
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBotBySubscriptionId;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBots;

/// <summary>
/// Every bot as the user sees it, each answered as GetUserBot does.
/// </summary>
internal class GetUserBotsUseCase(IMapper mapper, IBotRepository botRepository, IMediator mediator,
    ILogger<GetUserBotsUseCase> logger)
    : BaseQueryHandler(mapper, logger),
      IRequestHandler<GetUserBotsRequest, IEnumerable<GetUserBotDto>>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IMediator _mediator = mediator;

    public async Task<IEnumerable<GetUserBotDto>> Handle(GetUserBotsRequest request, CancellationToken cancellationToken)
    {
        var userBots = new List<GetUserBotDto>();
        // Each query is awaited before the next starts, so n bots cost n sequential lookups, each
        // with its own balance computation.
        foreach (var bot in await _botRepository.GetListAsync())
        {
            userBots.Add(await _mediator.Send(new GetUserBotRequest(bot.Id, request.UserId), cancellationToken));
        }

        return userBots;
    }
}
