using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Raised once a user message went to the model, with the tokens it took per source.
/// </summary>
public record UserMessageSent(
    string MessageId,
    string ChatId,
    string BotId,
    string UserId,
    int MessageTokens,
    int PromptTokens,
    int HistoryTokens,
    int EmbeddingTokens) : IDomainEvent;
