/*
 * Tracks the state of an embedding: still being processed, processed, or failed. Each state shows
 * a localized name taken from a resource key.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public enum EmbeddingStatus
{
    [Display(Name = "EmbeddingStatus_Processing", ResourceType = typeof(AIChatBotResource))]
    Processing,

    [Display(Name = "EmbeddingStatus_Processed", ResourceType = typeof(AIChatBotResource))]
    Processed,

    [Display(Name = "EmbeddingStatus_Failed", ResourceType = typeof(AIChatBotResource))]
    Failed
}
