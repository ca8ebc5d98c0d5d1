/*
 * Kinds of credit transaction: credit bought, credit granted free, and credit consumed by usage.
 * Each kind has a localized label from AIChatBotResource and a fixed numeric value.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public enum CreditTransactionType
{
    [Display(Name = "CreditTransactionType_Purchase",
        ResourceType = typeof(AIChatBotResource))]
    Purchase = 0,

    [Display(Name = "CreditTransactionType_GrantFree",
        ResourceType = typeof(AIChatBotResource))]
    GrantFree = 1,

    [Display(Name = "CreditTransactionType_Usage",
        ResourceType = typeof(AIChatBotResource))]
    Usage = 2
}
