/*
 * A piece of a document's text kept with its embedding vector, its index within the document and
 * the document's title. Instances come only from Create.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Vectors;

public class Chunk
{
    private Chunk(
        string embeddingId,
        string documentId,
        int index,
        string text,
        float[] embedding,
        string documentTitle)
    {
        // Each chunk gets a fresh random Guid, separate from EmbeddingId and DocumentId.
        Id = Guid.NewGuid();
        EmbeddingId = embeddingId;
        DocumentId = documentId;
        Index = index;
        Text = text;
        // The array reference is stored as given, so later changes to the caller's array show
        // through.
        Embedding = embedding;
        DocumentTitle = documentTitle;
    }

    public Guid Id { get; private set; }
    public string EmbeddingId { get; private set; }
    public string DocumentId { get; private set; }
    public string DocumentTitle { get; private set; }
    public int Index { get; private set; }
    public string Text { get; private set; }
    public float[] Embedding { get; private set; }

    public static Chunk Create(
        string embeddingId,
        string documentId,
        int index,
        string text,
        float[] embedding,
        string documentTitle) =>
        new(
            embeddingId,
            documentId,
            index,
            text,
            embedding,
            documentTitle);
}
