using SeldeLia.DevKit.AIChatBot.Domain.Vectors;
using Microsoft.ML.Tokenizers;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services;

public class TextChunker : ITextChunker
{
    private readonly Tokenizer _tokenizer;

    public TextChunker()
    {
        _tokenizer = TiktokenTokenizer.CreateForModel("gpt-4o");
    }

    /// <summary>
    /// Splits text into overlapping token windows and yields them grouped into batches of at most
    /// batchSize chunks.
    /// </summary>
    public IEnumerable<List<string>> ChunkIntoBatches(
        string text,
        int chunkSizeInTokens,
        int batchSize,
        int overlap)
    {
        if (string.IsNullOrWhiteSpace(text))
            yield break;

        // Overlap must be smaller than the chunk size, otherwise the step would be zero or
        // negative and the loop would never end.
        if (chunkSizeInTokens <= 0 || overlap < 0 || overlap >= chunkSizeInTokens)
            throw new ArgumentException("Invalid chunk size or overlap.");

        if (batchSize <= 0)
            throw new ArgumentException("Batch size must be greater than 0.");

        // Tokenizes the whole text up front, so memory grows with the size of the document.
        var allTokens = _tokenizer.EncodeToTokens(text, out _, true, true);

        var tokenList = allTokens.ToList();
        int totalTokens = tokenList.Count;

        int start = 0;
        List<string> currentBatch = [];

        while (start < totalTokens)
        {
            // The last chunk may be shorter than chunkSizeInTokens.
            int length = Math.Min(chunkSizeInTokens, totalTokens - start);

            // Get the slice of tokens for the current chunk
            var tokenSlice = tokenList.Skip(start).Take(length);

            // Decode the tokens to a string
            string chunkString = string.Concat(tokenSlice.Select(t => t.Value));

            currentBatch.Add(chunkString);

            // Check if the current batch reached the batch size
            if (currentBatch.Count >= batchSize)
            {
                // A new list is created after each yield, so consumers can keep earlier batches
                // without them being changed later.
                yield return currentBatch;

                currentBatch = [];
            }

            // Move start forward by (chunkSize - overlap) tokens
            start += (chunkSizeInTokens - overlap);
        }

        // Return any remaining chunks in the last batch
        if (currentBatch.Count > 0)
        {
            yield return currentBatch;
        }
    }
}
