/*
 * Lists the five providers that can produce embeddings. Each member carries a resource key, so the
 * name shown to users comes from AIChatBotResource and not from the member name.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public enum AIEmbeddingProvider
{
    [Display(Name = "Provider_OpenAI", ResourceType = typeof(AIChatBotResource))]
    OpenAI,

    [Display(Name = "Provider_Google", ResourceType = typeof(AIChatBotResource))]
    Google,

    [Display(Name = "Provider_Ollama", ResourceType = typeof(AIChatBotResource))]
    Ollama,

    [Display(Name = "Provider_AzureOpenAI", ResourceType = typeof(AIChatBotResource))]
    AzureOpenAI,

    [Display(Name = "Provider_HuggingFace", ResourceType = typeof(AIChatBotResource))]
    HuggingFace
}
