/*
 * Tells input tokens from output tokens, and gives each kind a display name read from the bot
 * resource class.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public enum TokenType
{
    [Display(Name = "TokenType_Input", ResourceType = typeof(AIChatBotResource))]
    Input,

    [Display(Name = "TokenType_Output", ResourceType = typeof(AIChatBotResource))]
    Output
}
