/*
 * Query for one chat together with its per-message credit and token details, answered with a
 * GetChatDetailsDto; optional query options go to the base query.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChatDetails;

internal class GetChatDetailsRequest : BaseQuery<GetChatDetailsDto>
{
    public GetChatDetailsRequest(string id, QueryOptions? options = null) : base(options)
    {
        Id = id;
    }

    public string Id { get; set; } = string.Empty;
}
