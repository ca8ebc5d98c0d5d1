/*
 * Carries a file to add as a document to an embedding: the target embedding id, a title, the file
 * name and raw bytes, and the chunk size in tokens.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;


namespace SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;

public class AddDocumentDto
{
    /// <summary>
    /// EmbeddingId has no Display attribute, so validation messages for it use the property name
    /// rather than a resource label.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string EmbeddingId { get; set; }

    [Display(Name = nameof(AIChatBotResource.Title), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Title { get; set; }

    [Display(Name = nameof(AIChatBotResource.FileName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string FileName { get; set; }

    /// <summary>
    /// The raw file content carries DoNotLog, as do the other content and key fields in these DTOs.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.FileBytes), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public byte[] FileBytes { get; set; }

    [Display(Name = nameof(AIChatBotResource.ChunkSizeInTokens), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int ChunkSizeInTokens { get; set; }
}
