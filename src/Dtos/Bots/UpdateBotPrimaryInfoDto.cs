/*
 * Input model for editing a bot's main configuration: names, credit pricing, model and provider,
 * API key and optional sampling parameters. Data-annotation attributes take localized display
 * names from AIChatBotResource and required-field messages from CoreResource.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public class UpdateBotPrimaryInfoDto
{
    [Display(Name = nameof(AIChatBotResource.DisplayName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string DisplayName { get; set; } = null!;

    [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string SystemName { get; set; } = null!;

    /// <summary>
    /// As a non-nullable int this binds to 0 when omitted. Required only rejects null, so it
    /// accepts that 0, and no range is enforced here.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.InputTokensPerCredit), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int InputTokensPerCredit { get; set; }

    [Display(Name = nameof(AIChatBotResource.OutputTokensPerCredit), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int OutputTokensPerCredit { get; set; }

    /// <summary>
    /// Nullable, so leaving it out stays distinct from an explicit zero.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.CreditsPerRequest), ResourceType = typeof(AIChatBotResource))]
    public decimal? CreditsPerRequest { get; set; }

    /// <summary>
    /// Carries the DoNotLog attribute and, unlike the names and model, is optional.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.ApiKey), ResourceType = typeof(AIChatBotResource))]
    [DoNotLog]
    public string? ApiKey { get; set; }

    [Display(Name = nameof(AIChatBotResource.ModelName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string ModelName { get; set; } = null!;

    [Display(Name = nameof(AIChatBotResource.MaxOutputTokens), ResourceType = typeof(AIChatBotResource))]
    public int? MaxOutputTokens { get; set; }

    /// <summary>
    /// Endpoint through TopK have no display names or validation attributes. The nullable ones stay
    /// null when not sent.
    /// </summary>
    public string? Endpoint { get; set; }

    public string? EmbeddingId { get; set; }

    /// <summary>
    /// Non-nullable enum, so an omitted provider binds to the enum's zero value.
    /// </summary>
    public AIChatProvider Provider { get; set; }

    public float? Temperature { get; set; }

    public float? TopP { get; set; }

    public float? PresencePenalty { get; set; }

    public float? FrequencyPenalty { get; set; }

    public int? TopK { get; set; }

    /// <summary>
    /// Required does not reject an enum's zero value, so an omitted BotType passes validation as
    /// that default.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.BotType), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public BotType BotType { get; set; }
}
