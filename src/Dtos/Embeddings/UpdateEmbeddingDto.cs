/*
 * Update input: every CreateEmbeddingDto field plus an Endpoint with no validation attributes.
 */
namespace SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;

public class UpdateEmbeddingDto : CreateEmbeddingDto
{
    public string Endpoint { get; set; }
}
