/*
 * Query for the chats of one user within one bot that match a term, answered as a sequence of
 * GetChatDto; all three values are read-only.
 */
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.SearchUserChats;

internal class SearchUserChatsRequest(string userId, string botId, string term, QueryOptions? options = null) : BaseQuery<IEnumerable<GetChatDto>>(options)
{
    public string UserId { get; } = userId;
    public string BotId { get; } = botId;
    public string Term { get; } = term;
}
