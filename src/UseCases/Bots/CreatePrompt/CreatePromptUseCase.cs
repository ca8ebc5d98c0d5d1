/*
 * Adds a prompt to a stored bot. The handler loads the bot, computes a token count for the prompt
 * content and lets the bot aggregate create the prompt. It then saves the bot with the version
 * read at load time and publishes the bot's domain events.
 */
using MediatR;
using Microsoft.Extensions.Logging;

using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Domain.Services;
using System.Threading;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.CreatePrompt;

internal class CreatePromptUseCase : BaseCommandHandler,
    IRequestHandler<CreatePromptRequest, CommandResult>
{
    private readonly IBotRepository _botRepository;
    private readonly ITokenCalculator _tokenCalculator;
    private readonly ICulture _culture;


    public CreatePromptUseCase(IBotRepository botRepository, IRequestDispatcher requestDispatcher, ILogger<CreatePromptUseCase> logger, ITokenCalculator tokenCalculator, ICulture culture) : base(requestDispatcher, logger)
    {
        _botRepository = botRepository;
        _tokenCalculator = tokenCalculator;
        _culture = culture;
    }

    public async Task<CommandResult> Handle(CreatePromptRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.BotId);

        // A missing bot ends the command with an exception rather than a failed result.
        if (bot is null)
            throw AIChatBotExceptions.BotNotFound(request.BotId);


        // The version is captured before CreatePrompt changes the bot, so the save is checked
        // against the version as it was loaded.
        var version = bot.Version;

        var tokenCount = _tokenCalculator.CalculateTokens(request.Content);

        bot.CreatePrompt(_culture, request.Content, request.Type, request.Title, request.SystemName, request.Order, request.Status, tokenCount);

        await _botRepository.ConcurrencySafeUpdateAsync(bot, version);

        // Events are published only after the save returns, so an update that throws leaves
        // nothing published by this handler.
        await PublishDomainEventsAsync(bot.GetDomainEvents());


        // The result carries the bot's id, not an id for the new prompt.
        return CommandResult.Create(string.Empty, bot.Id);
    }
}
