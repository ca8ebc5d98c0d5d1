/*
 * Charges credit to a user whenever a user message is sent or a bot reply arrives, by handling
 * both MediatR notifications in one class. Each Handle passes the event's identifiers and token
 * counts to SubtractCreditFromUser. That method calls the credit service once and logs the
 * outcome. User messages are billed as input with prompt, history and embedding tokens. Bot
 * replies are billed as output with only their message tokens.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Services.Credits;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.Consumers;

internal class UseCredit : INotificationHandler<UserMessageSent>, INotificationHandler<BotMessageReceived>
{
    private readonly IInternalCreditService _creditService;
    private readonly ILogger<UseCredit> _logger;

    public UseCredit(ILogger<UseCredit> logger, IInternalCreditService creditService)
    {
        _logger = logger;
        _creditService = creditService;
    }

    public async Task Handle(UserMessageSent request, CancellationToken cancellationToken)
    {
        await SubtractCreditFromUser(
            request.MessageId,
            request.ChatId,
            request.BotId,
            request.UserId,
            request.MessageTokens,
            request.PromptTokens,
            request.HistoryTokens,
            request.EmbeddingTokens,
            TokenType.Input);
    }

    public async Task Handle(BotMessageReceived request, CancellationToken cancellationToken)
    {
        // Prompt, history and embedding counts are zero here because the user-message handler
        // already passes them with TokenType.Input, so only the reply text is charged as output.
        await SubtractCreditFromUser(
            request.MessageId,
            request.ChatId,
            request.BotId,
            request.UserId,
            request.MessageTokens,
            0,
            0,
            0,
            TokenType.Output);
    }

    private async Task SubtractCreditFromUser(
        string messageId,
        string chatId,
        string botId,
        string userId,
        int messageTokens,
        int promptTokens,
        int historyTokens,
        int embeddingTokens,
        TokenType tokenType)
    {
        var useCreditsResult = await _creditService.UseCredit(
            messageId: messageId,
            chatId: chatId,
            botId: botId,
            userId: userId,
            messageTokens: messageTokens,
            promptTokens: promptTokens,
            historyTokens: historyTokens,
            embeddingTokens: embeddingTokens,
            tokenType: tokenType);

        // A failed result only writes an error log and the method returns normally, so the
        // notification completes either way and nothing here retries the charge.
        if (!useCreditsResult.IsSuccess)
        {
            _logger.LogError("Using credit failed for user {UserId} because of server errors! Please check " +
                             "previous logs for more details.", userId);
        }
        else
        {
            _logger.LogInformation("Used credit for user {UserId}", userId);
        }
    }
}
