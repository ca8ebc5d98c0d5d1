/*
 * Grants chat credits when subscriptions are created or renewed and when orders are confirmed,
 * handling each as a MediatR notification. Subscription events go to one AddCreditToUser overload,
 * which reads the integer 'Credits' attribute and expires the credits at the subscription's end
 * time. Order events go to the other overload, which first requires the plan to be of type Product
 * and derives an optional expiration from 'CreditsExpirationInDays'. Both overloads stop with a
 * log entry instead of throwing when an attribute is missing, unparsable or zero, or when the
 * credit service reports failure.
 */
using SeldeLia.DevKit.AIChatBot.Services.Credits;
using SeldeLia.DevKit.Contracts.IntegrationEvents;
using SeldeLia.DevKit.Contracts.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.Consumers;

/// <summary>
/// Each Handle only maps event fields onto an AddCreditToUser overload; the cancellation token is
/// not passed on.
/// </summary>
internal class PurchaseCredit :
    INotificationHandler<SubscriptionCreated>,
    INotificationHandler<SubscriptionRenewed>,
    INotificationHandler<OrderConfirmed>
{
    private readonly IPlanAccessorService _planAccessorService;
    private readonly IInternalCreditService _creditService;
    private readonly ILogger<PurchaseCredit> _logger;

    public PurchaseCredit(ILogger<PurchaseCredit> logger, IInternalCreditService creditService,
        IPlanAccessorService planAccessorService)
    {
        _logger = logger;
        _creditService = creditService;
        _planAccessorService = planAccessorService;
    }

    public async Task Handle(SubscriptionCreated request, CancellationToken cancellationToken)
        => await AddCreditToUser(request.UserId, request.SubscriptionId, request.PlanId, request.EndUtcTime, request.Attributes);

    public async Task Handle(SubscriptionRenewed request, CancellationToken cancellationToken)
        => await AddCreditToUser(request.UserId, request.SubscriptionId, request.PlanId, request.EndUtcTime, request.Attributes);

    /// <summary>
    /// Orders carry no end time, so the four-argument overload is chosen, and it works out any
    /// expiration itself.
    /// </summary>
    public async Task Handle(OrderConfirmed request, CancellationToken cancellationToken)
        => await AddCreditToUser(request.UserId, request.OrderId, request.PlanId, request.Attributes);

    /// <summary>
    /// Subscription path: the credits expire at endUtcTime, and the order id sent to the credit
    /// service is an empty string.
    /// </summary>
    private async Task AddCreditToUser(string userId, string subscriptionId, string planId, DateTime endUtcTime,
        Dictionary<string, string> attributes)
    {
        if(!attributes.ContainsKey("Credits"))
        {
            _logger.LogInformation("Purchase credits ignored for subscription {SubscriptionId} because there was no 'Credits' attribute defined in the subscription's attributes!", subscriptionId);
            return;
        }
        // int.TryParse means "100" grants 100 credits, while "ten" or "1.5" is logged as an error
        // and nothing is granted.
        if(!int.TryParse(attributes["Credits"], out var credits))
        {
            _logger.LogError("Purchase credits failed for subscription {SubscriptionId} because the value of the 'Credits' attribute in the plan was not an integer!", subscriptionId);
            return;
        }
        // Only zero is skipped here; any other parsed integer reaches the credit service.
        if(credits == 0)
        {
            _logger.LogInformation("Purchase credits ignored for subscription {SubscriptionId} because the value of 'Credits' attribute was zero!", subscriptionId);
            return;
        }
        
        // Arguments in order: user, subscription id, empty order id, plan, credit amount,
        // expiration.
        var creditResult = await _creditService.PurchaseCredit(userId, subscriptionId, "", planId, credits, endUtcTime);
        if(!creditResult.IsSuccess)
        {
            _logger.LogError("Purchase credits failed for subscription {SubscriptionId} because of server errors! Please check previous logs for more details.", subscriptionId);
            return;
        }

        _logger.LogInformation("Added credit for subscription {SubscriptionId}", subscriptionId);
    }

    /// <summary>
    /// Order path: the plan is fetched before any attribute is read, so orders for plans that are
    /// missing or not of type Product stop here.
    /// </summary>
    private async Task AddCreditToUser(string userId, string orderId, string planId, Dictionary<string, string> attributes)
    {
        var planResult = await _planAccessorService.GetPlanById(planId);
        if(!planResult.IsSuccess)
        {
            _logger.LogError("Checking the plan for purchasing credits failed because plan {PlanId} was not found!", planId);
            return;
        }
        
        if(planResult.Value.Type != Contracts.Domain.PlanType.Product)
        {
            _logger.LogInformation("Purchase credits ignored for order {OrderId} because the plan's type was not Product!", orderId);
            return;
        }
        if(!attributes.ContainsKey("Credits"))
        {
            _logger.LogInformation("Purchase credits ignored for order {OrderId} because there was no 'Credits' attribute defined in the order's attributes!", orderId);
            return;
        }
        if(!int.TryParse(attributes["Credits"], out var credits))
        {
            _logger.LogError("Purchase credits failed for order {OrderId} because the value of the 'Credits' attribute in the plan was not an integer!", orderId);
            return;
        }
        if(credits == 0)
        {
            _logger.LogInformation("Purchase credits ignored for order {OrderId} because the value of 'Credits' attribute was zero!", orderId);
            return;
        }

        // Expiration stays null unless a nonzero integer day count is given; a bad or zero value
        // is only logged, and the credits are still granted with a null expiration. Example: "30"
        // gives DateTime.UtcNow plus 30 days, measured from when this handler runs.
        DateTime? expirationDate = null;
        if(attributes.ContainsKey("CreditsExpirationInDays"))
        {
            if(!int.TryParse(attributes["CreditsExpirationInDays"], out var days))
                _logger.LogError("Set credits expiration date failed for order {OrderId} because the value of the 'CreditsExpirationInDays' attribute in the plan was not an integer!", orderId);
            else if(days == 0)
                _logger.LogInformation("Set credits expiration date ignored for order {OrderId} because the value of 'CreditsExpirationInDays' attribute was zero!", orderId);
            else
                expirationDate = DateTime.UtcNow.AddDays(days);
        }
        else _logger.LogInformation("Set credits expiration date ignored for order {OrderId} because there was no 'CreditsExpirationInDays' attribute defined in the order's attributes!", orderId);

        // Mirrors the subscription call with the ids swapped: the subscription id is empty and the
        // order id is set.
        var creditResult = await _creditService.PurchaseCredit(userId, "", orderId, planId, credits, expirationDate);
        if(!creditResult.IsSuccess)
        {
            _logger.LogError("Purchase credits failed for order {OrderId} because of server errors! Please check previous logs for more details.", orderId);
            return;
        }

        _logger.LogInformation("Added credit for order {OrderId}", orderId);
    }
}
