using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// A domain event to be published when a chat bot stream content fails.
/// </summary>
public record BotStreamContentFailed(string ChatId,
                                     string BotId,
                                     string UserId,
                                     string UserMessageId,
                                     Dictionary<string, string> Metadata) : IDomainEvent;
