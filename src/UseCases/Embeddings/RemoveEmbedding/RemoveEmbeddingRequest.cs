/*
 * Names the knowledge base to delete. This single required id drives removal of the record, of its
 * chunk collection and of the links from bots that use it.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Embeddings.RemoveEmbedding;

internal class RemoveEmbeddingRequest : BaseCommand
{
    public RemoveEmbeddingRequest(string embeddingId)
    {
        EmbeddingId = embeddingId;
    }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string EmbeddingId { get; }
}
