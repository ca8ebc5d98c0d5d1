/*
 * Search hit pairing a chunk's text with its similarity score.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Vectors;

public record RetrievedChunk(string Text, float Score);
