using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Raised when prompts and retrieved passages are kept on a message.
/// </summary>
public record MessageContextsAdded(
    string ChatId,
    string MessageId,
    string BotId,
    string UserId,
    UserAuthenticationState AuthenticationState) : IDomainEvent;
