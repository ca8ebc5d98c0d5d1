/*
 * Names three ways to measure how far apart two vectors are: cosine, Euclidean distance and dot
 * product. Each has a localized label.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public enum DistanceMetric
{
    [Display(Name = "DistanceMetric_Cosine", ResourceType = typeof(AIChatBotResource))]
    Cosine,

    [Display(Name = "DistanceMetric_Euclidean", ResourceType = typeof(AIChatBotResource))]
    Euclidean,

    [Display(Name = "DistanceMetric_DotProduct", ResourceType = typeof(AIChatBotResource))]
    DotProduct
}
