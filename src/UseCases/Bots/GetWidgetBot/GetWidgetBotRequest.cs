/*
 * A query for the widget's bot that carries no id, only options.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetWidgetBot;

internal class GetWidgetBotRequest : BaseQuery<GetBotDto>
{
    public GetWidgetBotRequest(QueryOptions? options = null) : base(options)
    {
    }
}
