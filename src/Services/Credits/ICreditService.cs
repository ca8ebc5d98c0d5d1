/*
 * Reads credits by id, by search, as a user's total, or grouped by bot. The internal interface
 * records credit usage and purchases.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Credits;

public interface ICreditService
{
    Task<Result<GetCreditDto>> GetCredit(string id);

    Task<Result<IEnumerable<GetUserCreditDto>>> GetUserCreditsGroupedByBots(string userId);

    Task<Result<SearchOutputDto<GetCreditDto>>> SearchCredits(SearchCreditsInputDto input);

    Task<Result<decimal>> GetUserCreditsAmount(string userId);
}

public interface IInternalCreditService
{
    /// <summary>
    /// Token counts arrive split by source (message, prompt, history and embedding), together with
    /// whether they are input or output.
    /// </summary>
    Task<Result<CommandResult>> UseCredit(string messageId, string chatId, string botId, string userId, int messageTokens, int promptTokens, int historyTokens, int embeddingTokens, TokenType tokenType);

    /// <summary>
    /// Ties a purchase to a subscription, order and plan, with an optional UTC expiry.
    /// </summary>
    Task<Result<CommandResult>> PurchaseCredit(string userId, string subscriptionId, string orderId, string planId, decimal credits, DateTime? expireUtcDateTime);
}
