/*
 * Input for changing a bot's access settings. It mirrors GetAccessControlDto except for the
 * input-token and rate fields' attributes, which take localized names and messages from resource
 * classes.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Core.Resources;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public class UpdateBotAccessControlDto
{
    /// <summary>
    /// The four flags have no attributes, so each binds as false when omitted.
    /// </summary>
    public bool DebugeMode { get; set; }
    public bool AssignedToWidget { get; set; }
    public bool RequiresAuthentication { get; set; }
    public bool RequiresCredit { get; set; }

    /// <summary>
    /// Required always passes on a non-nullable int, so an omitted FreeCredits binds as 0 rather
    /// than failing. The same holds for the three request limits below.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.FreeCredits), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int FreeCredits { get; set; }

    /// <summary>
    /// MaxInputTokens is the only nullable limit and has no Required attribute, so null is
    /// accepted.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.MaxInputTokens), ResourceType = typeof(AIChatBotResource))]
    public int? MaxInputTokens { get; set; }

    [Display(Name = nameof(AIChatBotResource.MaxRequestsPerDay), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxRequestsPerDay { get; set; }

    [Display(Name = nameof(AIChatBotResource.MaxRequestsPerHour), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxRequestsPerHour { get; set; }

    [Display(Name = nameof(AIChatBotResource.MaxRequestsPerMinute), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxRequestsPerMinute { get; set; }

    /// <summary>
    /// Status has no attributes, so an omitted value binds as the enum's zero member.
    /// </summary>
    public BotAccessStatus Status { get; set; }
}
