/*
 * Marks a prompt as active or inactive. Labels are taken from AIChatBotResource, and the numeric
 * values are fixed.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public enum PromptStatus
{
    [Display(Name = "PromptStatus_Active", ResourceType = typeof(AIChatBotResource))]
    Active = 0,

    [Display(Name = "PromptStatus_Inactive", ResourceType = typeof(AIChatBotResource))]
    Inactive = 1
}
