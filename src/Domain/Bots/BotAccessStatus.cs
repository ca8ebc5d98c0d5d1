/*
 * Access state of a bot, with a third state, NoUiInteraction, beside active and inactive. Labels
 * come from AIChatBotResource, and the numeric values are set explicitly.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public enum BotAccessStatus
{
    [Display(Name = "AccessStatus_Active", ResourceType = typeof(AIChatBotResource))]
    Active = 0,

    [Display(Name = "AccessStatus_Inactive", ResourceType = typeof(AIChatBotResource))]
    Inactive = 1,

    [Display(Name = "AccessStatus_NoUiInteraction", ResourceType = typeof(AIChatBotResource))]
    NoUiInteraction = 2
}
