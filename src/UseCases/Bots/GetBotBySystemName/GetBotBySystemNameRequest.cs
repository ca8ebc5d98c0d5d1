/*
 * Query for a full bot DTO by system name, with optional query options passed to the base.
 */
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.Application.Queries;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBotBySystemName;

internal class GetBotBySystemNameRequest : BaseQuery<GetBotDto>
{
    public GetBotBySystemNameRequest(string systemName, QueryOptions? options = null) : base(options)
    {
        SystemName = systemName;
    }

    public string SystemName { get; set; }
}
