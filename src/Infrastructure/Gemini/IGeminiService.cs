/*
 * Internal contract for generating an image from a message, LLM parameters and localized prompts.
 * The three overloads take no reference image, several base64 reference images, or one.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Gemini;

internal interface IGeminiService
{
    Task<GeminiResponse> GenerateImageAsync(string message, LLMParameters parameters, IEnumerable<LocalizedPrompt> prompts);

    Task<GeminiResponse> GenerateImageAsync(string message, LLMParameters parameters, IEnumerable<LocalizedPrompt> prompts, IEnumerable<string> referenceImagesBase64);

    Task<GeminiResponse> GenerateImageAsync(string message, LLMParameters parameters, IEnumerable<LocalizedPrompt> prompts, string referenceImageBase64);
}
