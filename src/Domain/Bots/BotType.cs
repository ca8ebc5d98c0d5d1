/*
 * Whether a bot generates text or images. The Display attributes supply localized labels through
 * resource keys, and the values are fixed.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public enum BotType
{
    [Display(Name = "BotType_TextGeneration",
        ResourceType = typeof(AIChatBotResource))]
    TextGeneration = 0,

    [Display(Name = "BotType_ImageGeneration",
        ResourceType = typeof(AIChatBotResource))]
    ImageGeneration = 1
}
