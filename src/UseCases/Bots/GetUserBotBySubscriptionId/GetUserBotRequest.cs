/*
 * A query for one user's view of one bot. It is keyed by a bot id and a user id, and both are
 * fixed when it is built.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBotBySubscriptionId;

internal class GetUserBotRequest : BaseQuery<GetUserBotDto>
{
    public GetUserBotRequest(string botId, string userId, QueryOptions? options = null) : base(options)
    {
        BotId = botId;
        UserId = userId;
    }
    public string UserId { get; }
    public string BotId { get; }
}
