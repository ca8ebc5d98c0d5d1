/*
 * Describes a new prompt for an existing bot, identified by BotId, as an immutable command whose
 * values are set once in the constructor. Annotations give each field a localized display name and
 * a shared required message. Content is also marked DoNotLog, which keeps the prompt text out of
 * logs that honor that attribute. CreatePromptUseCase consumes the request, counting the tokens in
 * Content and passing every field on to the bot.
 */
using System.ComponentModel.DataAnnotations;

using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Application.Commands;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.CreatePrompt;

using Resources = SeldeLia.DevKit.AIChatBot.Resources.AIChatBotResource;
using CoreResources = SeldeLia.DevKit.Core.Resources.CoreResource;

internal class CreatePromptRequest : BaseCommand
{
    /// <summary>
    /// The parameter order differs from the order in which the properties are declared, so callers
    /// must follow this signature, where title comes before systemName and order comes before
    /// status.
    /// </summary>
    public CreatePromptRequest(string botId, string content, PromptType type, string title, string systemName, int order, PromptStatus status)
    {
        BotId = botId;
        Content = content;
        Type = type;
        Title = title;
        SystemName = systemName;
        Order = order;
        Status = status;
    }

    [Display(Name = "BotId", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public string BotId { get; }

    [Display(Name = "Prompt_Content", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    [DoNotLog]
    public string Content { get; }

    public PromptType Type { get; }

    [Display(Name = "Prompt_Title", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public string Title { get; }

    [Display(Name = "SystemName", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public string SystemName { get; }

    [Display(Name = "Prompt_Order", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public int Order { get; }

    public PromptStatus Status { get; }
}
