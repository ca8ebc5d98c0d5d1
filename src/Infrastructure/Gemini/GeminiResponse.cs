/*
 * Defines the result handed back for a Gemini reply, a text plus base 64 attachment strings, and
 * internal classes that System.Text.Json fills from the reply JSON by the names given in
 * JsonPropertyName. Both reply shapes nest the same way: an array of candidates, each with a
 * content holding an array of parts. Image parts may carry inlineData with a MIME type and a data
 * string besides text, and image candidates also carry a finish reason and message.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Gemini;

/// <summary>
/// Encapsulates a text response for Gemini.
/// </summary>
public class GeminiResponse
{
    /// <summary>
    /// Represents a textual response for LLM.
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Represents a collection of base 64 encoded string urls for LLM response image generation.
    /// </summary>
    public IEnumerable<string> Base64Attachments { get; set; }
}

#region For_Image_Generation

internal class GeminiImageResponse
{
    [JsonPropertyName("candidates")]
    public GeminiImageCandidate[] Candidates { get; set; }
}

internal class GeminiImageCandidate
{
    [JsonPropertyName("content")]
    public GeminiImageContent Content { get; set; }

    [JsonPropertyName("finishReason")]
    public string FinishReason { get; set; }

    [JsonPropertyName("finishMessage")]
    public string FinishMessage { get;set; }
}

internal class GeminiImageContent
{
    [JsonPropertyName("parts")]
    public GeminiImagePart[] Parts { get; set; }
}

internal class GeminiImagePart
{
    [JsonPropertyName("text")]
    public string Text { get; set; }

    /// <summary>
    /// A part may hold text, inline data or both; a member absent from the JSON stays null.
    /// </summary>
    [JsonPropertyName("inlineData")]
    public GeminiInlineData InlineData { get; set; }
}

internal class GeminiInlineData
{
    [JsonPropertyName("mimeType")]
    public string MimeType { get; set; }

    [JsonPropertyName("data")]
    public string Data { get; set; }
}

#endregion

#region For_Text_generation

/// <summary>
/// Text replies bind only the text of each part, so by default any other fields in the JSON are
/// skipped.
/// </summary>
internal class GeminiTextResponse
{
    [JsonPropertyName("candidates")]
    public GeminiTextCandidate[] Candidates { get; set; }
}

internal class GeminiTextCandidate
{
    [JsonPropertyName("content")]
    public GeminiTextContent Content { get; set; }
}

internal class GeminiTextContent
{
    [JsonPropertyName("parts")]
    public GeminiTextPart[] Parts { get; set; }
}

internal class GeminiTextPart
{
    [JsonPropertyName("text")]
    public string Text { get; set; }
}

#endregion
