/*
 * Query for one chat by its id, answered with a GetChatDto; optional query options go to the base
 * query.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChat;

internal class GetChatRequest : BaseQuery<GetChatDto>
{
    public GetChatRequest(string id, QueryOptions? options = null) : base(options)
    {
        Id = id;
    }

    public string Id { get; set; } = string.Empty;
}
