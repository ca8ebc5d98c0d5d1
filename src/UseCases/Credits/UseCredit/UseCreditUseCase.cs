/*
 * Records credit usage for one message: it loads the bot, works out the charge, stores a Credit
 * entry and publishes that entry's domain events. The charge is zero when the bot does not require
 * credits, when a per-request price is set and the message is input, or when an image-generation
 * bot's message has no attachments. Otherwise the charge is the fixed per-request price for
 * output, or a token-based amount from the calculator. Every call that gets past the bot lookup
 * stores an entry, so zero-credit usage is still recorded with its token counts.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.UseCredit;

internal class UseCreditUseCase(ICreditRepository creditRepository,
    IBotRepository botRepository,
    ICreditCalculator creditCalculator,
    IRequestDispatcher requestDispatcher,
    ILogger<UseCreditUseCase> logger,
    IChatRepository chatRepository)
    : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<UseCreditRequest, CommandResult>
{
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly ICreditCalculator _creditCalculator = creditCalculator;
    private readonly IChatRepository _chatRepository = chatRepository;

    public async Task<CommandResult> Handle(UseCreditRequest request, CancellationToken cancellationToken)
    {
        // A missing bot ends the call with an exception before anything is stored.
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.BotId);
        }

        decimal credits = 0;
        if (!bot.AccessControl.RequiresCredit)
        {
            _logger.LogInformation("Credits calculation was ignored because the bot {BotId} does not require credits.", request.BotId);
        }
        else if (bot.CreditsPerRequest is not null && request.TokenType == TokenType.Input)
        {
            _logger.LogInformation("Credits calculation was ignored on input message because the bot {BotId} has CreditsPerRequest enabled.", request.BotId);
        }
        else
        {
            // Example: with CreditsPerRequest = 2, the input message is charged 0 by the branch
            // above and the output message is charged 2, whatever its token counts.
            if (bot.CreditsPerRequest is not null && request.TokenType == TokenType.Output)
            {
                credits = bot.CreditsPerRequest.Value;
            }
            else
            {
                // Example: 120 message + 300 history + 50 prompt + 30 embedding tokens give 500.
                // That total is passed to the calculator with TokenType and both of the bot's
                // tokens-per-credit ratios.
                var totalTokens = request.MessageTokens +
                request.HistoryTokens +
                request.PromptTokens +
                request.EmbeddingTokens;

                credits = _creditCalculator.CalculateCredits(totalTokens,
                    request.TokenType,
                    bot.InputTokensPerCredit,
                    bot.OutputTokensPerCredit);
            }

            // This runs after either pricing path, so it can also zero a fixed per-request charge.
            // If the chat or the message is not found, the computed charge stands.
            if (bot.BotType == BotType.ImageGeneration)
            {
                var chat = await _chatRepository.GetByIdAsync(request.ChatId);
                if (chat is not null)
                {
                    var message = chat.GetMessage(request.MessageId);
                    if (message is not null && !message.Attachments.Any())
                    {
                        _logger.LogInformation("Credits calculation was ignored on message {MessageId} because it has no attachments.", request.MessageId);
                        credits = 0;
                    }
                }
            }
        }
        
        // The token counts are passed as message, history, prompt, embedding. This order differs
        // from UseCreditRequest's constructor.
        Credit credit = Credit.UseCredit(request.BotId,
            request.UserId,
            request.ChatId,
            request.MessageId,
            credits,
            request.TokenType,
            request.MessageTokens,
            request.HistoryTokens,
            request.PromptTokens,
            request.EmbeddingTokens);

        await _creditRepository.AddAsync(credit);
        await PublishDomainEventsAsync(credit.GetDomainEvents());
        return CommandResult.Create(string.Empty, credit.Id);
    }
}
