namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.PurchaseCredit;

/// <summary>
/// Records credits bought by a user through a subscription or an order, and publishes the credit's
/// domain events once it is stored.
/// </summary>
internal class PurchaseCreditUseCase(
    ICreditRepository creditRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<PurchaseCreditUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<PurchaseCreditRequest, CommandResult>
{
    private readonly ICreditRepository _creditRepository = creditRepository;

    public async Task<CommandResult> Handle(PurchaseCreditRequest request, CancellationToken cancellationToken)
    {
        var credit = Credit.PurchaseCredit(request.UserId, request.SubscriptionId, request.PlanId, request.Credits,
                                           request.ExpireUtcDateTime, request.OrderId);

        await _creditRepository.AddAsync(credit);
        await PublishDomainEventsAsync(credit.GetDomainEvents());

        return CommandResult.Create(Constants.EmptyString, credit.Id);
    }
}
