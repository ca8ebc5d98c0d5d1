/*
 * Carries the settings for a new knowledge base: display and system names, the provider with its
 * API key and model, the vector dimension and distance metric, and the MaxSimilarChunks and
 * MinSimilarityScore limits. Values are fixed at construction. Every property except Provider and
 * DistanceMetric is marked Required, with display names from AIChatBotResource.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.CreateEmbedding;

internal class CreateEmbeddingRequest : BaseCommand
{
    public CreateEmbeddingRequest(string displayName,
        string systemName,
        string apiKey,
        AIEmbeddingProvider provider,
        string modelName,
        int dimension,
        DistanceMetric distanceMetric,
        int maxSimilarChunks,
        float minSimilarityScore)
    {
        DisplayName = displayName;
        SystemName = systemName;
        ApiKey = apiKey;
        Provider = provider;
        ModelName = modelName;
        Dimension = dimension;
        DistanceMetric = distanceMetric;
        MaxSimilarChunks = maxSimilarChunks;
        MinSimilarityScore = minSimilarityScore;
    }

    [Display(Name = nameof(DisplayName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string DisplayName { get; }

    /// <summary>
    /// Any int passes Required, zero and negative counts included, and no range is enforced here.
    /// </summary>
    [Display(Name = nameof(MaxSimilarChunks), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxSimilarChunks { get; }

    /// <summary>
    /// The chunk store is addressed by this name: removing a document deletes chunks under the
    /// embedding's SystemName, and removing the embedding drops the collection with that name.
    /// </summary>
    [Display(Name = nameof(SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string SystemName { get; }

    /// <summary>
    /// Arrives as plain text. The handler passes it to Embedding.Create together with an encryption
    /// service.
    /// </summary>
    [Display(Name = nameof(ApiKey), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public string ApiKey { get; }

    [Display(Name = nameof(ModelName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string ModelName { get; }

    /// <summary>
    /// A float always has a value, so Required is met by 0 as well. These attributes set no
    /// accepted range.
    /// </summary>
    [Display(Name = nameof(MinSimilarityScore), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public float MinSimilarityScore { get; }

    /// <summary>
    /// Provider and DistanceMetric carry no validation attributes, so any value of their enum types
    /// is accepted at this stage.
    /// </summary>
    public AIEmbeddingProvider Provider { get; }

    [Display(Name = nameof(Dimension), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int Dimension { get; }

    public DistanceMetric DistanceMetric { get; }
}
