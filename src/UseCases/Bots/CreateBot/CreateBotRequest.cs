/*
 * Holds the inputs for creating a bot as an immutable command, with each value set once in the
 * constructor and exposed through get-only properties. Data annotations attach localized display
 * names from the chat bot resources and a shared required-field message from the core resources,
 * which a validator reading these attributes can report.
 */
using System.ComponentModel.DataAnnotations;

using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Application.Commands;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.CreateBot;

using Resources = SeldeLia.DevKit.AIChatBot.Resources.AIChatBotResource;
using CoreResources = SeldeLia.DevKit.Core.Resources.CoreResource;

internal class CreateBotRequest : BaseCommand
{
    public CreateBotRequest(string displayName, string systemName, string apiKey, string modelName, AIChatProvider provider, BotType botType)
    {
        DisplayName = displayName;
        SystemName = systemName;
        ApiKey = apiKey;
        ModelName = modelName;
        Provider = provider;
        BotType = botType;
    }

    [Display(Name = "DisplayName", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public string DisplayName { get; }

    [Display(Name = "SystemName", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public string SystemName { get; }

    /// <summary>
    /// ApiKey is marked DoNotLog, and unlike DisplayName, SystemName and ModelName it has no
    /// Required attribute.
    /// </summary>
    [Display(Name = "ApiKey", ResourceType = typeof(Resources))]
    [DoNotLog]
    public string ApiKey { get; }

    [Display(Name = "ModelName", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public string ModelName { get; }
    public string Endpoint { get; }
    /// <summary>
    /// Provider has no annotations, so only its enum type constrains it.
    /// </summary>
    public AIChatProvider Provider { get; }

    [Display(Name = "BotType", ResourceType = typeof(Resources))]
    [Required(ErrorMessageResourceName = nameof(CoreResources.Required), ErrorMessageResourceType = typeof(CoreResources))]
    public BotType BotType { get; }
}
