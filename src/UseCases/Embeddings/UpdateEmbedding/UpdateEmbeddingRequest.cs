/*
 * Command holding the full set of new values for one stored embedding configuration, found by Id
 * and handled by UpdateEmbeddingUseCase. Every value is fixed at construction through get-only
 * properties. The attributes mark which fields are required and take their display names and error
 * messages from resource classes.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.UpdateEmbedding;

/// <summary>
/// Primary-constructor parameters are copied once into read-only properties, so the request cannot
/// change after it is built.
/// </summary>
internal class UpdateEmbeddingRequest(
    string id,
    string displayName,
    string systemName,
    string apiKey,
    AIEmbeddingProvider provider,
    string modelName,
    int dimension,
    DistanceMetric distanceMetric, 
    int maxSimilarChunks,
    string endpoint,
    float minSimilarityScore) : BaseCommand
{
    /// <summary>
    /// Id has no display name; it selects the record to change, and the handler throws a not-found
    /// error when no embedding has it.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Id { get; } = id;
    
    [Display(Name = nameof(AIChatBotResource.DisplayName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string DisplayName { get; } = displayName;
    
    [Display(Name = nameof(AIChatBotResource.MaxSimilarChunks), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxSimilarChunks { get; } = maxSimilarChunks;
    
    [Display(Name = nameof(AIChatBotResource.MinSimilarityScore), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public float MinSimilarityScore { get; } = minSimilarityScore;
    

    
    [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string SystemName { get; } = systemName;
    
    /// <summary>
    /// This is the only property marked DoNotLog. The handler passes this value to the entity's
    /// Update together with the encryption service.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.ApiKey), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public string ApiKey { get; } = apiKey;
    
    [Display(Name = nameof(AIChatBotResource.ModelName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string ModelName { get; } = modelName;
    
    /// <summary>
    /// Provider has no validation attributes, so whatever enum value arrives is passed to the
    /// entity unchecked here.
    /// </summary>
    public AIEmbeddingProvider Provider { get; } = provider;
    
    [Display(Name = nameof(AIChatBotResource.Dimension), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int Dimension { get; } = dimension;
    

    /// <summary>
    /// Endpoint is not marked required, so it may arrive null or empty and is passed on as given.
    /// </summary>
    public string Endpoint { get; } = endpoint;

    
    /// <summary>
    /// DistanceMetric, like Provider, carries no attributes here.
    /// </summary>
    public DistanceMetric DistanceMetric { get; } = distanceMetric;
}
