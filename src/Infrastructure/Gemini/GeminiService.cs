/*
 * Sends image-generation requests to the Gemini generateContent endpoint and turns the reply into
 * joined text plus a list of Base64 images. Three public overloads differ only in what they put in
 * a list of parts: the prompt texts, then the user message, then zero, one or many inline images
 * whose MIME type is guessed from their leading bytes. All three hand that list and the sampling
 * values to one private method. That method decrypts the stored API key, sets it on the shared
 * HttpClient's default headers, posts the JSON and reads only the first candidate. Every failure
 * path attempts to publish a BotImageGenerationFailed event before the method throws; a reply with
 * no images also publishes one but still returns.
 */
using SeldeLia.DevKit.Domain.Events;
using Microsoft.Extensions.Logging;
using System.Text;
using System.Text.Json;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Services;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Gemini;

/// <summary>
///     Service for interacting with Gemini API
/// </summary>
internal class GeminiService : IGeminiService
{
    /// <summary>
    /// Shared by every call; its DefaultRequestHeaders are cleared and set again with the API key
    /// on each request, so the header state is whatever the most recent call left there.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly ILogger<GeminiService> _logger;
    /// <summary>
    /// Turns the encrypted value carried in LLMParameters.ApiKey into the plain key just before
    /// each request.
    /// </summary>
    private readonly IEncryptionService _encryptionService;
    /// <summary>
    /// Receives a BotImageGenerationFailed event on each failure path, tagged with a reason code
    /// such as HTTP_ERROR, NO_CONTENT or NO_CANDIDATES.
    /// </summary>
    private readonly IRequestDispatcher _requestDispatcher;

    public GeminiService(HttpClient httpClient, ILogger<GeminiService> logger, IEncryptionService encryptionService, IRequestDispatcher requestDispatcher)
    {
        _httpClient = httpClient;
        _logger = logger;
        _encryptionService = encryptionService;
        _requestDispatcher = requestDispatcher;
    }

    /// <summary>
    /// Text-only overload: the list holds one text part per prompt in enumeration order, followed
    /// by the message, so two prompts produce a request with three parts.
    /// </summary>
    public async Task<GeminiResponse> GenerateImageAsync(string message, LLMParameters parameters,
        IEnumerable<LocalizedPrompt> prompts)
    {
        var parts = new List<object>();

        foreach (var prompt in prompts)
        {
            parts.Add(new { text = prompt.Content });
        }

        // The message always follows the prompts; the image overloads keep this order and append
        // their images after it.
        parts.Add(new { text = message });

        // A null sampling value is sent as a JSON null.
        return await GenerateImageInternalAsync(
            apiKey: parameters.ApiKey,
            model: parameters.ModelName,
            parts: parts.ToArray(),
            temperature: parameters.Temperature,
            topK: parameters.TopK,
            topP: parameters.TopP,
            maxOutputTokens: parameters.MaxOutputTokens
        );
    }

    /// <summary>
    /// Single-image overload; the image becomes one inline_data part after all text parts, with its
    /// MIME type taken from its decoded header bytes.
    /// </summary>
    public async Task<GeminiResponse> GenerateImageAsync(string message,
        LLMParameters parameters,
        IEnumerable<LocalizedPrompt> prompts,
        string referenceImageBase64)
    {
        // Build the parts array manually in C#, following Google Gemini API format
        // Support multimodal input: text prompts + reference image
        var parts = new List<object>();

        // Add system prompts
        foreach (var prompt in prompts)
        {
            parts.Add(new { text = prompt.Content });
        }

        // Add user message
        parts.Add(new { text = message });

        // Add reference image
        // The prompt should contain instructions like "change the image as follows"
        // The reference image provides context for the transformation
        var mimeType = DetectMimeTypeFromBase64(referenceImageBase64);
        // Anonymous-type property names are serialized exactly as written, which yields the
        // snake_case inline_data, mime_type and data keys in the JSON body.
        parts.Add(new
        {
            inline_data = new
            {
                mime_type = mimeType,
                data = referenceImageBase64
            }
        });

        return await GenerateImageInternalAsync(
            apiKey: parameters.ApiKey,
            model: parameters.ModelName,
            parts: parts.ToArray(),
            temperature: parameters.Temperature,
            topK: parameters.TopK,
            topP: parameters.TopP,
            maxOutputTokens: parameters.MaxOutputTokens
        );
    }

    /// <summary>
    /// Multi-image overload; each image gets its own inline_data part in input order, and an empty
    /// sequence yields the same request as the text-only overload.
    /// </summary>
    public async Task<GeminiResponse> GenerateImageAsync(string message,
        LLMParameters parameters,
        IEnumerable<LocalizedPrompt> prompts,
        IEnumerable<string> referenceImagesBase64)
    {
        // Build the parts array manually in C#, following Google Gemini API format
        // Support multimodal input: text prompts + multiple reference images
        var parts = new List<object>();

        // Add system prompts
        foreach (var prompt in prompts)
        {
            parts.Add(new { text = prompt.Content });
        }

        // Add user message
        parts.Add(new { text = message });

        // Add reference images
        // Multiple images can be used for style transfer, composition, or other AI tasks
        foreach (var imageBase64 in referenceImagesBase64)
        {
            // Each image is checked separately, so a PNG and a JPEG can be sent side by side with
            // different mime_type values.
            var mimeType = DetectMimeTypeFromBase64(imageBase64);
            parts.Add(new
            {
                inline_data = new
                {
                    mime_type = mimeType,
                    data = imageBase64
                }
            });
        }

        return await GenerateImageInternalAsync(
            apiKey: parameters.ApiKey,
            model: parameters.ModelName,
            parts: parts.ToArray(),
            temperature: parameters.Temperature,
            topK: parameters.TopK,
            topP: parameters.TopP,
            maxOutputTokens: parameters.MaxOutputTokens
        );
    }

    /// <summary>
    ///     Generates an image using Gemini 2.5 Flash Image API and returns structured response with text and images
    /// </summary>
    /// <param name="apiKey">Google AI API key</param>
    /// <param name="model">Model name (e.g., gemini-2.5-flash-image)</param>
    /// <param name="parts">Parts array for Gemini format</param>
    /// <param name="temperature">Temperature setting</param>
    /// <param name="topK">Top K setting</param>
    /// <param name="topP">Top P setting</param>
    /// <param name="maxOutputTokens">Max output tokens</param>
    /// <returns>GeminiResponse with text and Base64 encoded images</returns>
    private async Task<GeminiResponse> GenerateImageInternalAsync(
        string apiKey,
        string model,
        object[] parts,
        double? temperature = 0.7,
        int? topK = 40,
        double? topP = 0.95,
        int? maxOutputTokens = 1024)
    {
        // Everything from building the request to parsing the reply is inside this try, including
        // the throws below, so any exception raised here is caught by the handler at the end and
        // the caller finally receives AIResponseFailed.
        try
        {
            // Gemini 2.5 Flash Image API format
            // Documentation: https://ai.google.dev/gemini-api/docs/image-generation
            // Additional parameters supported: temperature, topK, topP, maxOutputTokens
            var request = new
            {
                contents = new[]
                {
                    new
                    {
                        // All parts go into a single contents entry with no role field, so
                        // prompts, message and images arrive as one turn.
                        parts = parts
                    }
                },
                // Additional generation config parameters
                generationConfig = new
                {
                    temperature = temperature,
                    topK = topK,
                    topP = topP,
                    maxOutputTokens = maxOutputTokens
                }
            };

            // Clear and add headers
            _httpClient.DefaultRequestHeaders.Clear();

            // Decrypt API key and add to headers
            var decryptedApiKey = _encryptionService.DecryptText(apiKey);
            // Without the Clear above, a second call on the same client would add another value
            // under this header instead of replacing the key.
            _httpClient.DefaultRequestHeaders.Add("x-goog-api-key", decryptedApiKey);

            var jsonContent = new StringContent(
                JsonSerializer.Serialize(request),
                Encoding.UTF8,
                "application/json");

            // The model name is interpolated into the path as given, so a model called
            // gemini-x-image produces a URL ending in models/gemini-x-image:generateContent.
            var response = await _httpClient.PostAsync(
                $"https://generativelanguage.googleapis.com/v1beta/models/{model}:generateContent",
                jsonContent);

            // The body is read once as a string and reused for the debug logs and the
            // deserialization.
            if (response.IsSuccessStatusCode)
            {
                var responseContent = await response.Content.ReadAsStringAsync();

                // At debug level this logs the whole body, including any Base64 image data it
                // contains.
                _logger.LogDebug("Gemini response received successfully. Response = {ResponseContent}", responseContent);

                // Case-insensitive matching lets camelCase JSON names bind to the PascalCase
                // properties read below.
                var geminiResponse = JsonSerializer.Deserialize<GeminiImageResponse>(
                    responseContent,
                    new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                _logger.LogDebug("Gemini response deserialized successfully. Response = {GeminiResponse}", geminiResponse);

                // A null response or null Candidates makes the lifted comparison false, so both
                // reach the NO_CANDIDATES branch; only the first candidate is ever read.
                if (geminiResponse?.Candidates?.Length > 0)
                {
                    var candidate = geminiResponse.Candidates[0];

                    // Check if the generation was successful
                    if (!string.IsNullOrEmpty(candidate.FinishReason) && candidate.FinishReason != "STOP")
                    {
                        // A null or empty FinishReason counts as success; any value other than
                        // STOP publishes an event carrying that reason and aborts, with a missing
                        // FinishMessage sent as an empty string.
                        _logger.LogWarning("Gemini image generation failed with reason: {FinishReason}, message: {FinishMessage}",
                            candidate.FinishReason, candidate.FinishMessage);
                        _logger.LogDebug("Full Gemini response: {ResponseContent}", responseContent);
                        
                        await _requestDispatcher.PublishEvent(
                            new BotImageGenerationFailed(model, candidate.FinishReason, candidate.FinishMessage ?? string.Empty));
                        
                        // This throw is caught by the outer handler, which publishes a second
                        // event with reason EXCEPTION before AIResponseFailed is thrown.
                        throw AIChatBotExceptions.AIImageGenerationFailed();
                    }

                    if (candidate.Content?.Parts?.Length > 0)
                    {
                        var textParts = new List<string>();
                        var imageParts = new List<string>();
                        
                        _logger.LogDebug("Processing {PartCount} parts from Gemini response", candidate.Content.Parts.Length);
                        
                        // A single part can contribute both text and an image, since the two
                        // checks are independent.
                        foreach (var part in candidate.Content.Parts)
                        {
                            if (!string.IsNullOrEmpty(part.Text))
                            {
                                textParts.Add(part.Text);
                                _logger.LogDebug("Found text part: {Text}", part.Text);
                            }
                            
                            if (part.InlineData != null)
                            {
                                // An inline part with no data is logged and skipped rather than
                                // counted as an image.
                                if (!string.IsNullOrEmpty(part.InlineData.Data))
                                {
                                    imageParts.Add(part.InlineData.Data);
                                    _logger.LogDebug("Found image part with data length: {DataLength}", part.InlineData.Data.Length);
                                }
                                else
                                {
                                    _logger.LogWarning("InlineData exists but Data is null or empty. MimeType: {MimeType}", part.InlineData.MimeType);
                                }
                            }
                        }

                        _logger.LogInformation("Extracted {TextCount} text parts and {ImageCount} images from Gemini response",
                            textParts.Count, imageParts.Count);
                        
                        // Here no images is not an error: the event is published but the method
                        // still returns, with an empty Base64Attachments list and whatever text
                        // was found.
                        if (imageParts.Count == 0)
                        {
                            _logger.LogWarning("Gemini returned no images. Text parts: {TextCount}. Response: {ResponseContent}",
                                textParts.Count, responseContent);
                            
                            await _requestDispatcher.PublishEvent(
                                new BotImageGenerationFailed(model, "NO_IMAGE_GENERATED",
                                    textParts.Count > 0
                                        ? $"Gemini returned text but no images. Text: {string.Join(" ", textParts)}"
                                        : "Gemini returned no images and no text content."));
                        }

                        // Text parts are joined with single spaces, so parts "Here" and "it is"
                        // give "Here it is"; with no text parts, Text is an empty string.
                        return new GeminiResponse
                        {
                            Text = string.Join(" ", textParts),
                            Base64Attachments = imageParts
                        };
                    }
                    
                    // Candidate exists but no content
                    _logger.LogWarning("Gemini returned candidates but no content. Response: {ResponseContent}", responseContent);
                    
                    // Reached when the first candidate has null content, null parts or an empty
                    // parts array.
                    await _requestDispatcher.PublishEvent(
                        new BotImageGenerationFailed(model, "NO_CONTENT",
                            "Gemini returned candidates but no content parts."));
                    
                    throw AIChatBotExceptions.AIImageGenerationFailed();
                }
                else
                {
                    // No candidates at all
                    _logger.LogWarning("Gemini returned no candidates. Response: {ResponseContent}", responseContent);
                    
                    await _requestDispatcher.PublishEvent(
                        new BotImageGenerationFailed(model, "NO_CANDIDATES",
                            "Gemini API returned no candidates in the response."));
                    
                    throw AIChatBotExceptions.AIImageGenerationFailed();
                }
            }
            else
            {
                // A non-success status does not throw here; after the event is published, control
                // leaves the try and reaches the final AIResponseFailed throw.
                var errorContent = await response.Content.ReadAsStringAsync();
                _logger.LogError("Gemini 2.5 Flash Image API error: {StatusCode} - {Content}", response.StatusCode, errorContent);
                
                await _requestDispatcher.PublishEvent(
                    new BotImageGenerationFailed(model, "HTTP_ERROR",
                        $"HTTP {response.StatusCode}: {errorContent}"));
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error calling Gemini 2.5 Flash Image API. Exception Message = {ExceptionMessage}", ex.Message);

            // A failure inside the dispatcher is swallowed here so it cannot replace the original
            // error with its own exception.
            try
            {
                await _requestDispatcher.PublishEvent(
                    new BotImageGenerationFailed(model, "EXCEPTION",
                        $"Exception occurred: {ex.Message}"));
            }
            catch
            {
                // Ignore errors when publishing event in exception handler
            }
        }

        // Reached only after an HTTP error or a caught exception; every successful path returns
        // earlier.
        throw AIChatBotExceptions.AIResponseFailed();
    }

    /// <summary>
    /// Detects MIME type from base64 encoded image data by examining the file header
    /// </summary>
    /// <param name="base64String">Base64 encoded image string</param>
    /// <returns>MIME type string (defaults to "image/jpeg" if unable to detect)</returns>
    private static string DetectMimeTypeFromBase64(string base64String)
    {
        // Null, empty or whitespace input falls back to image/jpeg without attempting to decode.
        if (string.IsNullOrWhiteSpace(base64String))
            return "image/jpeg";

        // Signatures are tested in a fixed order and the first match wins; the WebP test needs
        // twelve bytes and skips the four bytes between its two tags, and input matching nothing
        // ends at the image/jpeg default.
        try
        {
            // The whole string is decoded only to read its first bytes; text that is not pure
            // Base64, such as one with a data-URI prefix, raises FormatException and ends at the
            // JPEG default.
            var imageBytes = Convert.FromBase64String(base64String);
            // Anything shorter than four bytes returns image/jpeg here, so the two-byte BMP test
            // below only ever sees inputs of at least four bytes.
            if (imageBytes == null || imageBytes.Length < 4)
                return "image/jpeg";

            // Check JPEG: FF D8 FF
            if (imageBytes.Length >= 3 && 
                imageBytes[0] == 0xFF && imageBytes[1] == 0xD8 && imageBytes[2] == 0xFF)
                return "image/jpeg";

            // Check PNG: 89 50 4E 47
            if (imageBytes.Length >= 4 &&
                imageBytes[0] == 0x89 && imageBytes[1] == 0x50 && 
                imageBytes[2] == 0x4E && imageBytes[3] == 0x47)
                return "image/png";

            // Check GIF: 47 49 46 38
            if (imageBytes.Length >= 4 &&
                imageBytes[0] == 0x47 && imageBytes[1] == 0x49 && 
                imageBytes[2] == 0x46 && imageBytes[3] == 0x38)
                return "image/gif";

            // Check WebP: 52 49 46 46 (RIFF header) followed by 57 45 42 50 (WEBP)
            if (imageBytes.Length >= 12 &&
                imageBytes[0] == 0x52 && imageBytes[1] == 0x49 && 
                imageBytes[2] == 0x46 && imageBytes[3] == 0x46 &&
                imageBytes[8] == 0x57 && imageBytes[9] == 0x45 && 
                imageBytes[10] == 0x42 && imageBytes[11] == 0x50)
                return "image/webp";

            // Check BMP: 42 4D
            if (imageBytes.Length >= 2 &&
                imageBytes[0] == 0x42 && imageBytes[1] == 0x4D)
                return "image/bmp";
        }
        catch (FormatException)
        {
            // Invalid base64, will return default below
        }

        // Default to JPEG if unable to detect
        return "image/jpeg";
    }

}
