/*
 * Describes one document attached to an embedding, with its chunk size and the outcome of
 * processing it. Create checks that the title and file name are present and starts the status at
 * Processing. The two setters then move it to Processed with a chunk count, or to Failed.
 */
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public class Document : Entity
{
    private Document(string title, string fileName, int chunkSizeInTokens)
    {
        Title = title;
        FileName = fileName;
        ChunkSizeInTokens = chunkSizeInTokens;
        EmbeddingStatus = EmbeddingStatus.Processing;
        // Runs after the fields are assigned because it reads the properties; a blank title is
        // reported before a blank file name.
        CheckPolicies();
    }

    public EmbeddingStatus EmbeddingStatus { get; private set; }
    public string Title { get; private set; }
    public string FileName { get; private set; }
    public int ChunkSizeInTokens { get; private set; }
    /// <summary>
    /// Stays zero until SetAsProcessed sets it; SetAsFailed leaves it unchanged.
    /// </summary>
    public int ChunkCount { get; private set; }

    public static Document Create(string title, string fileName, int chunkSizeInTokens)
    {
        return new Document(title, fileName, chunkSizeInTokens);
    }

    public void SetAsProcessed(int chunkCount)
    {
        ChunkCount = chunkCount;
        EmbeddingStatus = EmbeddingStatus.Processed;
    }

    public void SetAsFailed()
    {
        EmbeddingStatus = EmbeddingStatus.Failed;
    }

    private void CheckPolicies()
    {
        if (Title.IsNullOrEmptyOrWhiteSpace())
        {
            throw EmbeddingExceptions.DocumentTitleIsRequired();
        }

        if (FileName.IsNullOrEmptyOrWhiteSpace())
        {
            throw EmbeddingExceptions.DocumentFileNameIsRequired();
        }
    }
}
