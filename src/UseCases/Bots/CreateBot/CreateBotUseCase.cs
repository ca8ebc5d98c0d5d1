namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.CreateBot;

/// <summary>
/// Creates a bot with its key stored encrypted, and publishes the bot's domain events once it is
/// stored.
/// </summary>
internal class CreateBotUseCase(
    IBotRepository botRepository,
    IEncryptionService encryptionService,
    IRequestDispatcher requestDispatcher,
    ILogger<CreateBotUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<CreateBotRequest, CommandResult>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IEncryptionService _encryptionService = encryptionService;

    public async Task<CommandResult> Handle(CreateBotRequest request, CancellationToken cancellationToken)
    {
        // The bot checks its own policies, uniqueness included, while it is created.
        var bot = Bot.Create(_botRepository, _encryptionService, request.DisplayName, request.SystemName, request.ApiKey,
                             request.Provider, request.ModelName, request.Endpoint, request.BotType);

        await _botRepository.AddAsync(bot);
        await PublishDomainEventsAsync(bot.GetDomainEvents());

        return CommandResult.Create(Constants.EmptyString, bot.Id);
    }
}
