/*
 * Carries the input for creating a bot: its names, provider and API key, model name and bot type.
 * Data-annotation attributes take display names and the required-field message from resource
 * classes.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public class CreateBotDto
{
    [Display(Name = nameof(AIChatBotResource.DisplayName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string? DisplayName { get; set; }

    [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string? SystemName { get; set; }

    /// <summary>
    /// ApiKey has no Required attribute, so validation accepts it when it is missing. It is tagged
    /// DoNotLog, like the message content fields in the chat DTOs.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.ApiKey), ResourceType = typeof(AIChatBotResource))]
    [DoNotLog]
    public string? ApiKey { get; set; }

    /// <summary>
    /// The null! initializer only silences nullable warnings. Required still rejects a null, empty
    /// or whitespace ModelName.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.ModelName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string ModelName { get; set; } = null!;

    /// <summary>
    /// Provider has no attributes, so an omitted value binds as the enum's zero member.
    /// </summary>
    public AIChatProvider Provider { get; set; }

    /// <summary>
    /// Required never fails on a non-nullable enum, because it always holds a value. An omitted
    /// BotType becomes the zero member.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.BotType), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public BotType BotType { get; set; }
}
