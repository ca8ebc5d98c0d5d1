/*
 * Lists the AI services that can back a bot. Each member's Display attribute names a key in
 * AIChatBotResource, so UI labels are localized. The explicit integer values keep stored numbers
 * stable, so a new provider should take a new number rather than reorder existing ones.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public enum AIChatProvider
{
    //Open AI
    [Display(Name = "Provider_OpenAI",
        ResourceType = typeof(AIChatBotResource))]
    OpenAI = 0,
    //Google
    [Display(Name = "Provider_Google",
        ResourceType = typeof(AIChatBotResource))]
    Google = 1,
    //Ollama
    [Display(Name = "Provider_Ollama",
        ResourceType = typeof(AIChatBotResource))]
    Ollama = 2,
    //Azure OpenAI
    [Display(Name = "Provider_AzureOpenAI",
        ResourceType = typeof(AIChatBotResource))]
    AzureOpenAI = 3,
    //HuggingFace
    [Display(Name = "Provider_HuggingFace",
        ResourceType = typeof(AIChatBotResource))]
    HuggingFace = 4,
    //Anthropic
    [Display(Name = "Provider_Anthropic",
        ResourceType = typeof(AIChatBotResource))]
    Anthropic = 5
}
