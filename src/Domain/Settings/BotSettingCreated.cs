using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

/// <summary>
/// Raised when a user's settings for a bot are created.
/// </summary>
public record BotSettingCreated(
    string Id,
    string BotId,
    string UserId,
    ApplicationTheme Theme,
    string Language) : IDomainEvent;
