/*
 * The role a prompt message plays in a conversation: system, user, assistant or developer. Each
 * member maps to a localized label through a Display attribute, and the values run from 0 to 3 and
 * are set explicitly.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public enum PromptType
{
    [Display(Name = "PromptType_System",
        ResourceType = typeof(AIChatBotResource))]
    System = 0,
    [Display(Name = "PromptType_User",
        ResourceType = typeof(AIChatBotResource))]
    User = 1,
    [Display(Name = "PromptType_Assistant",
        ResourceType = typeof(AIChatBotResource))]
    Assistant = 2,
    [Display(Name = "PromptType_Developer",
        ResourceType = typeof(AIChatBotResource))]
    Developer = 3
}
