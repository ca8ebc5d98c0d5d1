using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBot;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetWidgetBot;

/// <summary>
/// Answers the bot assigned to the widget as GetBot does; WidgetBotNotFound when no bot holds it.
/// </summary>
internal class GetWidgetBotUseCase(IMapper mapper, IBotRepository botRepository, IMediator mediator,
    ILogger<GetWidgetBotUseCase> logger)
    : BaseQueryHandler(mapper, logger),
      IRequestHandler<GetWidgetBotRequest, GetBotDto>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IMediator _mediator = mediator;

    public async Task<GetBotDto> Handle(GetWidgetBotRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetWidgetBot() ?? throw AIChatBotExceptions.WidgetBotNotFound();

        return await _mediator.Send(new GetBotRequest(bot.Id), cancellationToken);
    }
}
