/*
 * Domain event raised when a setting's theme changes, carrying the whole setting snapshot.
 */
using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

public record BotThemeSettingUpdated(
    string Id,
    string BotId,
    string UserId,
    ApplicationTheme Theme,
    string Language
) : IDomainEvent;
