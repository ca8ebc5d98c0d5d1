/*
 * Domain event record carrying a bot's content with its chat, bot, user and user message ids, plus
 * string metadata.
 */
using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

public record BotStreamContentCompleted(
    string ChatId,
    string BotId,
    string UserId,
    string Content,
    string UserMessageId,
    Dictionary<string, string> Metadata) : IDomainEvent;
