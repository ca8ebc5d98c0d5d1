using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Raised when a chat is created.
/// </summary>
public record ChatCreated(
    string ChatId,
    string BotId,
    string UserId,
    UserAuthenticationState AuthenticationState,
    Dictionary<string, string> Metadata) : IDomainEvent;
