using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Raised once the bot's reply is saved, with the tokens of the reply.
/// </summary>
public record BotMessageReceived(
    string MessageId,
    string ChatId,
    string BotId,
    string UserId,
    int MessageTokens) : IDomainEvent;
