/*
 * Identifies who wrote a chat message: the user or the bot.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

public enum MessageSender
{
    User = 0,
    Bot = 1
}
