using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Raised for each chunk of the bot's streamed reply, with the reply so far.
/// </summary>
public record BotStreamContentReceived(
    string ChatId,
    string BotId,
    string UserId,
    string Content,
    string FullContent) : IDomainEvent;
