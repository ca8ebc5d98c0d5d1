using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

/// <summary>
/// Raised on a language change; it also carries the current theme.
/// </summary>
public record BotLanguageSettingUpdated(
    string Id,
    string BotId,
    string UserId,
    ApplicationTheme Theme,
    string Language) : IDomainEvent;
