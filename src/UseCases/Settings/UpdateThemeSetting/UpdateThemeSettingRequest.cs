/*
 * Command to set one user's application theme for one bot. The three values are marked required
 * and handed unchanged to the handler.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.UpdateThemeSetting;

internal class UpdateThemeSettingRequest(string userId, string botId, ApplicationTheme theme): BaseCommand
{
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string UserId { get; } = userId;

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; } = botId;

    /// <summary>
    /// ApplicationTheme is a non-nullable enum, so an absent value binds to the enum's default
    /// rather than to null.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public ApplicationTheme Theme { get; } = theme;
}
