/*
 * Removes a prompt from a bot. The command carries a bot id and a prompt id, and both are marked
 * required. The handler loads the bot and throws if it is missing. It then asks the bot to drop
 * the prompt, saves the bot against the version it was loaded with, and publishes the bot's domain
 * events.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.RemovePrompt;

internal class RemovePromptRequest : BaseCommand
{
    public RemovePromptRequest(
         string botId,
         string promptId)
    {
        BotId = botId;
        PromptId = promptId;
    }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string PromptId { get; }
}

internal class RemovePromptUseCase(
    IBotRepository botRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<RemovePromptUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<RemovePromptRequest, CommandResult>
{
    private readonly IBotRepository _botRepository = botRepository;

    public async Task<CommandResult> Handle(RemovePromptRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.BotId);
        }

        // Read before RemovePrompt changes the bot, so the update receives the version as it was
        // loaded.
        var version = bot.Version;

        bot.RemovePrompt(request.PromptId);

        await _botRepository.ConcurrencySafeUpdateAsync(bot, version);

        // Events are published only after the save has completed.
        await PublishDomainEventsAsync(bot.GetDomainEvents());

        // The result holds an empty message and the id of the changed bot.
        return CommandResult.Create(Constants.EmptyString, bot.Id);
    }
}
