/*
 * Query for the messages of one chat. It carries the chat id and a user id, which the handler uses
 * for the ownership check when nobody is signed in and always uses for the review check.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetMessages;

internal class GetMessagesRequest : BaseQuery<IEnumerable<GetMessageDto>>
{
    public GetMessagesRequest(string chatId,string userId, QueryOptions? options = null) : base(options)
    {
        ChatId = chatId;
        UserId = userId;
    }

    public string ChatId { get; }

    /// <summary>
    /// chat owner, to ensure user has access
    /// </summary>
    public string UserId { get; }
}
