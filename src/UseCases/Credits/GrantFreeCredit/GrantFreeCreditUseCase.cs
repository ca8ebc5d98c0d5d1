/*
 * Grants a one-off free credit to a user, sized by the FreeCredits setting of the first bot the
 * repository lists. Three cases return an empty CommandResult with no entity id: an earlier grant
 * already exists, there are no bots, or FreeCredits is not positive. Otherwise the new credit is
 * stored and its domain events are published.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GrantFreeCredit;

internal class GrantFreeCreditUseCase(ICreditRepository creditRepository,
                                        IRequestDispatcher requestDispatcher,
                                        ILogger<GrantFreeCreditUseCase> logger,
                                        IBotRepository botRepository) : BaseCommandHandler(requestDispatcher, logger),
                                        IRequestHandler<GrantFreeCreditRequest, CommandResult>
{
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly IBotRepository _botRepository = botRepository;

    public async Task<CommandResult> Handle(GrantFreeCreditRequest request, CancellationToken cancellationToken)
    {
        // Checked first, so calling again for the same user adds no second free credit.
        if (await _creditRepository.FreeCreditsIsAlreadyGranted(request.UserId, null))
            return CommandResult.Create();

        // Only the first bot in the list is used; any others have no effect on the amount.
        var bot = (await _botRepository.GetListAsync()).FirstOrDefault();
        if (bot == null)
            return CommandResult.Create();

        // For example, FreeCredits of 0 or -5 returns here, so no zero or negative credit is ever
        // created.
        if (bot.AccessControl.FreeCredits <= 0)
            return CommandResult.Create();

        var credit = Credit.GrantFreeCredit(request.UserId, bot.AccessControl.FreeCredits);

        await _creditRepository.AddAsync(credit);
        // Events are published only after the credit has been added.
        await PublishDomainEventsAsync(credit.GetDomainEvents());

        return CommandResult.Create(entityId: credit.Id);
    }
}
