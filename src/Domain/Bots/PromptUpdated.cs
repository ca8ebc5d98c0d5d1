using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a bot's prompt is updated.
/// </summary>
public record PromptUpdated(
    string BotId,
    string PromptId,
    PromptType Type) : IDomainEvent;
