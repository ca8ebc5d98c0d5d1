/*
 * Query for per-day insight series for one user and bot between two date-times, answered with a
 * list of GetChatInsightByDayDto. It carries the DoNotLogQueryResult attribute and passes optional
 * query options to the base query.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChatInsightByDay;

[DoNotLogQueryResult]
internal class GetChatInsightByDayRequest : BaseQuery<IEnumerable<GetChatInsightByDayDto>>
{
    public GetChatInsightByDayRequest(string userId, string botId, DateTime fromDateTime
        , DateTime toDateTime, QueryOptions? options = null) : base(options)
    {
        UserId = userId;
        BotId = botId;
        FromDateTime = fromDateTime;
        ToDateTime = toDateTime;
    }

    public string UserId { get; }
    public string BotId { get; }
    public DateTime FromDateTime { get; }
    public DateTime ToDateTime { get; }
}
