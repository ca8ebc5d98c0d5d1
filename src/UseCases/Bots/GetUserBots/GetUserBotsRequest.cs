/*
 * A query for the bots seen by one user, identified by a user id that is read-only once set.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBots;

internal class GetUserBotsRequest : BaseQuery<IEnumerable<GetUserBotDto>>
{
    public GetUserBotsRequest(string userId, QueryOptions? options = null) : base(options)
    {
        UserId = userId;
    }
    public string UserId { get; }
}
