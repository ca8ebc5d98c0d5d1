/*
 * Read model of one document inside an embedding, with file name, title, chunk size in tokens,
 * chunk count and EmbeddingStatus.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;

public class GetDocumentDto : GetEntityDto
{
    public string FileName { get; set; }

    public string Title { get; set; }

    public int ChunkSizeInTokens { get; set; }

    public int ChunkCount { get; set; }

    public EmbeddingStatus EmbeddingStatus { get; set; }
}
