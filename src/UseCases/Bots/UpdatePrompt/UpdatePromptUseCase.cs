/*
 * Recounts the prompt's tokens, updates the prompt on the bot in the current culture, saves
 * against the version read first, and then publishes events.
 */
namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdatePrompt;

/// <summary>
/// Updates a bot's prompt in the current culture, storing its token count, and publishes the bot's
/// domain events once the update is saved.
/// </summary>
internal class UpdatePromptUseCase(
    IBotRepository botRepository,
    ITokenCalculator tokenCalculator,
    ICulture culture,
    IRequestDispatcher requestDispatcher,
    ILogger<UpdatePromptUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<UpdatePromptRequest, CommandResult>
{
    private readonly IBotRepository _botRepository = botRepository;
    private readonly ITokenCalculator _tokenCalculator = tokenCalculator;
    private readonly ICulture _culture = culture;

    public async Task<CommandResult> Handle(UpdatePromptRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.BotId);
        }

        var version = bot.Version;
        // The count is stored with the prompt, and the message checks sum the stored prompt tokens
        // rather than recounting them.
        var tokenCount = _tokenCalculator.CalculateTokens(request.Content);

        bot.UpdatePrompt(_culture, request.PromptId, request.Content, request.Type, request.Title, request.SystemName,
                         request.Order, request.Status, tokenCount);

        // A change by anyone else since the read makes this save fail; events follow only a
        // successful save.
        await _botRepository.ConcurrencySafeUpdateAsync(bot, version);
        await PublishDomainEventsAsync(bot.GetDomainEvents());

        return CommandResult.Create(Constants.EmptyString, bot.Id);
    }
}
