/*
 * Splits text into batches of token-sized chunks; the overlap defaults to 10.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Vectors;

public interface ITextChunker
{
    IEnumerable<List<string>> ChunkIntoBatches(string text, int chunkSizeInTokens, int batchSize, int overlap = 10); 
}
