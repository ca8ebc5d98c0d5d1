using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Raised when a message of the user or of the bot is added to a chat.
/// </summary>
public record MessageAdded(
    string MessageId,
    string ChatId,
    string BotId,
    string UserId,
    string Content,
    MessageSender Sender,
    UserAuthenticationState AuthenticationState,
    Dictionary<string, string> Metadata,
    List<Attachment> Attachments) : IDomainEvent;
