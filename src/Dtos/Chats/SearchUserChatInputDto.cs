/*
 * Chat search filter made of an optional user id, bot id and term.
 */
namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class SearchUserChatInputDto
{
    public string? UserId { get; set; }
    public string? BotId { get; set; }
    public string? Term { get; set; }
}
