using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBot;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBotBySystemName;

/// <summary>
/// Finds the bot by its system name and answers it as GetBot does, counts and knowledge base included.
/// </summary>
internal class GetBotBySystemNameUseCase(IMapper mapper, IBotRepository botRepository, IMediator mediator,
    ILogger<GetBotBySystemNameUseCase> logger)
    : BaseQueryHandler(mapper, logger),
      IRequestHandler<GetBotBySystemNameRequest, GetBotDto>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IMediator _mediator = mediator;

    public async Task<GetBotDto> Handle(GetBotBySystemNameRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetBySystemName(request.SystemName);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.SystemName);
        }

        return await _mediator.Send(new GetBotRequest(bot.Id), cancellationToken);
    }
}
