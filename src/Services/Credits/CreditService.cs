/*
 * Credit entry point for both public and internal callers. Every method packs its arguments into
 * one request and sends it through the inherited dispatcher. Queries serve reads and commands
 * serve usage and purchases, and each returns the handler's Result as is. The class keeps no state
 * and adds no checks of its own.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetCredit;
using SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetUserCredit;
using SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetUserCreditsAmount;
using SeldeLia.DevKit.AIChatBot.UseCases.Credits.PurchaseCredit;
using SeldeLia.DevKit.AIChatBot.UseCases.Credits.SearchCredits;
using SeldeLia.DevKit.AIChatBot.UseCases.Credits.UseCredit;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Credits;

internal class CreditService : ApplicationService, ICreditService, IInternalCreditService
{
    public CreditService(IRequestDispatcher requestDispatcher)
        : base(requestDispatcher) { }

    public async Task<Result<GetCreditDto>> GetCredit(string id)
    {
        return await _requestDispatcher.SendQuery(new GetCreditRequest(id));
    }

    public async Task<Result<IEnumerable<GetUserCreditDto>>> GetUserCreditsGroupedByBots(string userId)
    {
        return await _requestDispatcher.SendQuery(new GetUserCreditRequest(userId));
    }

    /// <summary>
    /// Paging, sort order and the date range are passed through exactly as given.
    /// </summary>
    public async Task<Result<SearchOutputDto<GetCreditDto>>> SearchCredits(SearchCreditsInputDto input)
    {
        return await _requestDispatcher.SendQuery(new SearchCreditsRequest(input.Term!, input.TransactionType, input.RecordsPerPage, input.PageNumber, input.SortOrder, input.FromDateTime, input.ToDateTime));
    }

    public async Task<Result<decimal>> GetUserCreditsAmount(string userId)
    {
        return await _requestDispatcher.SendQuery(new GetUserCreditsAmountRequest(userId));
    }

    /// <summary>
    /// The four token counts and the token type are forwarded separately; no amount is computed
    /// here.
    /// </summary>
    public async Task<Result<CommandResult>> UseCredit(string messageId, string chatId, string botId, string userId, int messageTokens, int promptTokens, int historyTokens, int embeddingTokens, TokenType tokenType)
    {
        return await _requestDispatcher.SendCommand(new UseCreditRequest(messageId, chatId, botId, userId, messageTokens, promptTokens, historyTokens, embeddingTokens, tokenType));
    }

    public async Task<Result<CommandResult>> PurchaseCredit(string userId, string subscriptionId, string orderId, string planId, decimal credits, DateTime? expireUtcDateTime)
    {
        // The request takes orderId last, after the expiry, which differs from this method's
        // parameter order.
        return await _requestDispatcher.SendCommand(new PurchaseCreditRequest(userId, subscriptionId, planId, credits, expireUtcDateTime, orderId));
    }
}
