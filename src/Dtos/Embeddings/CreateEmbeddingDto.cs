/*
 * Carries the settings for creating an embedding configuration: display and system names,
 * provider, model and API key, vector dimension and distance metric, and the similar-chunk count
 * and minimum similarity score. UpdateEmbeddingDto extends this class with an Endpoint, so any
 * field or attribute added here also becomes part of the update input.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;

public class CreateEmbeddingDto
{
    [Display(Name = nameof(AIChatBotResource.DisplayName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string DisplayName { get; set; }

    [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string SystemName { get; set; }

    /// <summary>
    /// ApiKey is marked DoNotLog, like the key on GetEmbeddingDto.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.ApiKey), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public string ApiKey { get; set; }

    [Display(Name = nameof(AIChatBotResource.ModelName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string ModelName { get; set; }

    [Display(Name = nameof(AIChatBotResource.MaxSimilarChunks), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxSimilarChunks { get; set; }

    [Display(Name = nameof(AIChatBotResource.MinSimilarityScore), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public float MinSimilarityScore { get; set; }

    /// <summary>
    /// Provider and DistanceMetric carry no Display or Required attributes. If a caller omits them,
    /// they keep the enum default rather than failing validation.
    /// </summary>
    public AIEmbeddingProvider Provider { get; set; }

    [Display(Name = nameof(AIChatBotResource.Dimension), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int Dimension { get; set; }

    public DistanceMetric DistanceMetric { get; set; }
}
