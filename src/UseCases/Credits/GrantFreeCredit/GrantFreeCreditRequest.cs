/*
 * Command to give a user free credits; UserId is Required with the core localized message, and its
 * display name comes from AIChatBotResource.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GrantFreeCredit;

internal class GrantFreeCreditRequest(string userId) : BaseCommand
{
    [Required(ErrorMessageResourceType = typeof(CoreResource),
        ErrorMessageResourceName = nameof(CoreResource.Required))]
    [Display(Name = nameof(UserId), ResourceType = typeof(AIChatBotResource))]
    public string UserId { get; } = userId;
}
