/*
 * Query for the credit entries of one user, answered as a sequence of GetUserCreditDto; UserId has
 * a public setter.
 */
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetUserCredit;

internal class GetUserCreditRequest(string userId, QueryOptions? options = null) : BaseQuery<IEnumerable<GetUserCreditDto>>(options)
{
    public string UserId { get; set; } = userId;
}
