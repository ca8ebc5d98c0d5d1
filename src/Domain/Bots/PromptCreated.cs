using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Raised when a prompt is added to a bot.
/// </summary>
public record PromptCreated(
    string BotId,
    string PromptId,
    PromptType Type) : IDomainEvent;
