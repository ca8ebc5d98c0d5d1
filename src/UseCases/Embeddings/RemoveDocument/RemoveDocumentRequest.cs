/*
 * Names one document inside one knowledge base for removal; both ids are required and fixed at
 * construction. The embedding id selects the record to update. The document id selects both the
 * entry to drop and the chunks to delete.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.RemoveDocument;

internal class RemoveDocumentRequest : BaseCommand
{
    public RemoveDocumentRequest(string embeddingId, string documentId)
    {
        EmbeddingId = embeddingId;
        DocumentId = documentId;
    }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string EmbeddingId { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string DocumentId { get; }
}
