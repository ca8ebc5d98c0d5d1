/*
 * Immutable value object for a credit purchase: a subscription, an optional order and plan, and an
 * expiry worked out at construction. Only the static factories can build it.
 */
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public record CreditPurchase : BaseValueObject
{
    private CreditPurchase(string subscriptionId, string? planId, DateTime? expireUtcDateTime, string? orderId)
    {
        SubscriptionId = subscriptionId;
        PlanId = planId;
        OrderId = orderId;

        // A supplied expiry wins. Otherwise a non-blank plan gets an expiry of now plus 100 years.
        // With neither, ExpireDateTime stays null.
        if (expireUtcDateTime.IsNull() == false)
            ExpireDateTime = Timestamp.Create(expireUtcDateTime!.Value);
        else if (planId.IsNullOrEmptyOrWhiteSpace() == false)
            ExpireDateTime = Timestamp.Create(DateTime.UtcNow.AddYears(100));

        CheckPolicies();
    }

    [Required, StringLength(100)]
    public string SubscriptionId { get; private set; }

    [StringLength(50)]
    public string? OrderId { get; private set; }

    [StringLength(200)]
    public string? PlanId { get; private set; }

    /// <summary>
    /// utc date time
    /// </summary>
    public Timestamp? ExpireDateTime { get; private set; }

    /// <summary>
    /// Arguments are reordered here because the private constructor takes planId before orderId.
    /// </summary>
    public static CreditPurchase Create(string subscriptionId, string? orderId, string? planId, DateTime? expireUtcDateTime) =>
        new(subscriptionId, planId, expireUtcDateTime, orderId);

    /// <summary>
    /// The blank plan and null expiry leave ExpireDateTime null.
    /// </summary>
    public static CreditPurchase CreateDefault()
        => new(string.Empty, string.Empty, null, string.Empty);

    protected override void CheckPolicies()
    {
        // no policies
    }
}
