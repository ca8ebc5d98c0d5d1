/*
 * Records credit usage for one message's tokens. Handle loads the bot, throwing if it is missing,
 * and adds the message, history, prompt and embedding tokens. It turns that total into credits
 * with the calculator, using the request's token type and the bot's input and output
 * tokens-per-credit rates, but only when the bot requires credit; otherwise the charge stays 0. A
 * Credit entity with the full token breakdown is created and stored either way, its domain events
 * are published, and its id is returned.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.UseCredit;

internal class UseCreditByTokensUseCase : BaseCommandHandler
{
    private readonly ICreditRepository _creditRepository;
    private readonly IBotRepository _botRepository;
    private readonly ICreditCalculator _creditCalculator;

    public UseCreditByTokensUseCase(
        ICreditRepository creditRepository,
        IBotRepository botRepository,
        ICreditCalculator creditCalculator,
        IRequestDispatcher requestDispatcher,
        ILogger<UseCreditByTokensUseCase> logger)
        : base(requestDispatcher, logger)
    {
        _creditRepository = creditRepository;
        _botRepository = botRepository;
        _creditCalculator = creditCalculator;
    }

    public async Task<CommandResult> Handle(UseCreditRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.BotId);
        }

        var totalCredits = 0M;
        // For example, 20 message + 300 history + 120 prompt + 80 embedding tokens give 520, the
        // amount passed to the calculator.
        var totalTokens = request.MessageTokens + request.HistoryTokens + request.PromptTokens + request.EmbeddingTokens;
        if (bot.AccessControl.RequiresCredit)
        {
            totalCredits = _creditCalculator.CalculateCredits(totalTokens, request.TokenType, bot.InputTokensPerCredit, bot.OutputTokensPerCredit);
        }
        else
        {
            _logger.LogInformation("Credits calculation was ignored because the bot {BotId} does not require credits.", request.BotId);
        }

        // The record is written even when totalCredits is 0, so token usage is still stored for
        // bots that need no credit.
        var credit = Credit.UseCredit(
            request.BotId,
            request.UserId,
            request.ChatId,
            request.MessageId,
            totalCredits,
            request.TokenType,
            request.MessageTokens,
            request.HistoryTokens,
            request.PromptTokens,
            request.EmbeddingTokens);

        await _creditRepository.AddAsync(credit);

        // This comes after AddAsync, so events are published only once the credit has been stored
        // without throwing.
        PublishDomainEventsAsync(credit.GetDomainEvents());

        // The new credit's id is returned with an empty message.
        return CommandResult.Create("", credit.Id);
    }
}
