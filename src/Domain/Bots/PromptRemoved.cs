using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a prompt is removed from a bot.
/// </summary>
public record PromptRemoved(
    string BotId,
    string PromptId,
    PromptType Type) : IDomainEvent;
