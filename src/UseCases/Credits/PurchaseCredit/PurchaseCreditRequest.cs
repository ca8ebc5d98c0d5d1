/*
 * Command recording a credit purchase for a user under a subscription and plan, with the amount
 * bought, an optional UTC expiry and the order id. UserId, PlanId and Credits carry Required
 * attributes with the core localized message; SubscriptionId and OrderId have no validation
 * attributes.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.PurchaseCredit;

internal class PurchaseCreditRequest(
    string userId,
    string subscriptionId,
    string planId,
    decimal credits,
    DateTime? expireUtcDateTime,
    string orderId) : BaseCommand
{
    [Required(ErrorMessageResourceType = typeof(CoreResource),
            ErrorMessageResourceName = nameof(CoreResource.Required))]
    public string UserId { get; } = userId;

    public string SubscriptionId { get; } = subscriptionId;
    public string OrderId { get; } = orderId;

    [Required(ErrorMessageResourceType = typeof(CoreResource),
        ErrorMessageResourceName = nameof(CoreResource.Required))]
    public string PlanId { get; } = planId;

    /// <summary>
    /// Required on a non-nullable decimal always passes, because even 0 is a present value; it does
    /// not reject zero or negative amounts.
    /// </summary>
    [Display(Name = nameof(Credits), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceType = typeof(CoreResource),
            ErrorMessageResourceName = nameof(CoreResource.Required)),]
    public decimal Credits { get; } = credits;

    /// <summary>
    /// The display name key is the literal ExpireDateTime, not the property's own name.
    /// </summary>
    [Display(Name = "ExpireDateTime", ResourceType = typeof(AIChatBotResource))]
    public DateTime? ExpireUtcDateTime { get; } = expireUtcDateTime;
}
