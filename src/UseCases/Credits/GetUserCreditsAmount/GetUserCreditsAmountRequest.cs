/*
 * Query for one user's credit total, answered as a single decimal rather than a list of entries.
 */
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetUserCreditsAmount;

internal class GetUserCreditsAmountRequest(string userId, QueryOptions? options = null) : BaseQuery<decimal>(options)
{
    public string UserId { get; } = userId;
}
