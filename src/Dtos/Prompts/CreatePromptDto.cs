/*
 * Carries the input for adding a prompt to a bot: its content, order, title, system name,
 * PromptType and PromptStatus.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;


namespace SeldeLia.DevKit.AIChatBot.Dtos.Prompts;

public class CreatePromptDto
{
    /// <summary>
    /// Every string and int field here is Required, with labels from AIChatBotResource and error
    /// text from CoreResource.Required. Type and Status have no attributes, so an omitted value
    /// keeps the enum default.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.BotId), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; set; }

    /// <summary>
    /// Content is marked DoNotLog, matching Content on GetPromptDto and UpdatePromptDto.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.Prompt_Content), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public string Content { get; set; }

    [Display(Name = nameof(AIChatBotResource.Prompt_Order), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int Order { get; set; }

    [Display(Name = nameof(AIChatBotResource.Prompt_Title), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Title { get; set; }

    [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string SystemName { get; set; }

    public PromptType Type { get; set; }

    public PromptStatus Status { get; set; }
}
