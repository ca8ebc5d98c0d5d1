/*
 * Loads the bot, lets it apply and check the new values, saves it against the version read first,
 * and publishes its events only after the save.
 */
namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdateBotPrimaryInfo;

/// <summary>
/// Updates a bot's name, model, key, sampling values, prices, knowledge base and type, saved only if
/// the bot was not changed since it was read.
/// </summary>
internal class UpdateBotPrimaryInfoUseCase(
    IBotRepository botRepository,
    IEncryptionService encryptionService,
    IRequestDispatcher requestDispatcher,
    ILogger<UpdateBotPrimaryInfoUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<UpdateBotPrimaryInfoRequest, CommandResult>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IEncryptionService _encryptionService = encryptionService;

    public async Task<CommandResult> Handle(UpdateBotPrimaryInfoRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.Id);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.Id);
        }

        // Captured before the change, so a concurrent write makes ConcurrencySafeUpdateAsync fail
        // instead of being overwritten.
        var version = bot.Version;

        // As in creation, the repository and encryption service go to the bot, which checks its
        // own policies while it changes.
        bot.UpdatePrimaryInfo(_botRepository, _encryptionService, request.EmbeddingId, request.DisplayName,
            request.SystemName, request.InputTokensPerCredit, request.OutputTokensPerCredit, request.ApiKey,
            request.Provider, request.ModelName, request.Endpoint!, request.Temperature, request.TopP,
            request.FrequencyPenalty, request.PresencePenalty, request.MaxOutputTokens, request.TopK,
            request.BotType, request.CreditsPerRequest);

        // If this save throws, no domain events are published.
        await _botRepository.ConcurrencySafeUpdateAsync(bot, version);
        await PublishDomainEventsAsync(bot.GetDomainEvents());

        return CommandResult.Create(Constants.EmptyString, bot.Id);
    }
}
