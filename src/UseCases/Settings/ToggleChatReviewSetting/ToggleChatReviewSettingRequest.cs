/*
 * Command to flip the chat review setting for one user and bot. It carries no target value because
 * the handler inverts the current one. Both ids are required.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.ToggleChatReviewSetting;

internal class ToggleChatReviewSettingRequest(string userId, string botId) : BaseCommand
{
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string UserId { get; } = userId;

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; } = botId;
}
