/*
 * Names three kinds of chat insight: new chats, new messages and credit usage. Each has a label
 * taken from the resource class.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public enum ChatInsightType
{
    [Display(Name = "New_Chat", ResourceType = typeof(AIChatBotResource))]
    NewChat,

    [Display(Name = "New_Message", ResourceType = typeof(AIChatBotResource))]
    NewMessage,

    [Display(Name = "Credit_Usage", ResourceType = typeof(AIChatBotResource))]
    CreditUsage
}
