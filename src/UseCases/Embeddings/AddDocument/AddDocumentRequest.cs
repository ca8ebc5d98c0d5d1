/*
 * Carries a file to add to a knowledge base: the target embedding id, the file name and raw bytes,
 * a title and the chunk size in tokens. All five are marked Required. All except the id take their
 * display names from AIChatBotResource for validation messages.
 */
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.AddDocument;

internal class AddDocumentRequest : BaseCommand
{
    public AddDocumentRequest(string embeddingId, string fileName, int chunkSizeInTokens, byte[] fileBytes, string title)
    {
        EmbeddingId = embeddingId;
        FileName = fileName;
        ChunkSizeInTokens = chunkSizeInTokens;
        FileBytes = fileBytes;
        Title = title;
    }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string EmbeddingId { get; }

    [Display(Name = nameof(FileName), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string FileName { get; }

    /// <summary>
    /// Holds the whole file in memory. The handler passes these bytes on to a background job; they
    /// are not part of what AddDocument stores on the document entry.
    /// </summary>
    [Display(Name = nameof(FileBytes), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    [DoNotLog]
    public byte[] FileBytes { get; set; }

    [Display(Name = nameof(Title), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Title { get; }

    /// <summary>
    /// Any int passes Required, so these attributes do not reject a zero or negative chunk size.
    /// </summary>
    [Display(Name = nameof(ChunkSizeInTokens), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int ChunkSizeInTokens { get; }
}
