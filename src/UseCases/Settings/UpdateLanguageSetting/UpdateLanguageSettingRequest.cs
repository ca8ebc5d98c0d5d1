/*
 * Command to set one user's language for one bot. Validation attributes mark all three values as
 * required. The language string reaches Setting.UpdateLanguage exactly as given, with no list of
 * allowed values checked here.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.UpdateLanguageSetting;

internal class UpdateLanguageSettingRequest(string userId, string botId, string language) : BaseCommand
{
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string UserId { get; } = userId;

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; } = botId;

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Language { get; } = language;
}
