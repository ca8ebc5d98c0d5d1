/*
 * Carries the input for changing an existing prompt: the owning bot and the prompt id, plus the
 * same content, order, title, system name, type and status fields as CreatePromptDto.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;


namespace SeldeLia.DevKit.AIChatBot.Dtos.Prompts;

/// <summary>
/// This class does not inherit from CreatePromptDto. A field or attribute added there has to be
/// repeated here to keep the two inputs alike.
/// </summary>
public class UpdatePromptDto
{
    [Display(Name = nameof(AIChatBotResource.BotId), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; set; }

    /// <summary>
    /// PromptId is Required but has no Display attribute, so its validation message uses the
    /// property name.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string PromptId { get; set; }

    [Display(Name = nameof(AIChatBotResource.Prompt_Order), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int Order { get; set; }

    [Display(Name = nameof(AIChatBotResource.Prompt_Content), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public string Content { get; set; }

    [Display(Name = nameof(AIChatBotResource.Prompt_Title), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Title { get; set; }

    [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string SystemName { get; set; }

    public PromptType Type { get; set; }

    public PromptStatus Status { get; set; }
}
