/*
 * Whether a chat user is signed in. Labels are localized through AIChatBotResource keys, and the
 * numeric values are explicit.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

public enum UserAuthenticationState
{
    [Display(Name = "User_Unauthenticated", ResourceType = typeof(AIChatBotResource))]
    Unauthenticated = 0,

    [Display(Name = "User_Authenticated", ResourceType = typeof(AIChatBotResource))]
    Authenticated = 1
}
