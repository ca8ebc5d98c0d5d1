/*
 * A query for all bots as GetBotDto items that carries only the optional query options.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBots;

internal class GetBotsRequest : BaseQuery<IEnumerable<GetBotDto>>
{
    public GetBotsRequest(QueryOptions? options = null) : base(options)
    {
    }
}
