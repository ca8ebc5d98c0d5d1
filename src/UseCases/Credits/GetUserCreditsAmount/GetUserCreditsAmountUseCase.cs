/*
 * Answers GetUserCreditsAmountRequest by returning the repository's credit amount for the user
 * unchanged. The mapper is only handed to BaseQueryHandler, and unlike the chat handlers, this one
 * makes no access check.
 */
using AutoMapper;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetUserCreditsAmount;

internal class GetUserCreditsAmountUseCase(ICreditRepository creditRepository,
                                            ILogger<GetUserCreditsAmountUseCase> logger,
                                            IMapper mapper) : BaseQueryHandler(mapper, logger),
                                            IRequestHandler<GetUserCreditsAmountRequest, decimal>
{
    private readonly ICreditRepository _creditRepository = creditRepository;

    public async Task<decimal> Handle(GetUserCreditsAmountRequest request, CancellationToken cancellationToken)
    {
        // The total is worked out by the repository; nothing is added or rounded here.
        return await _creditRepository.GetUserCreditsAmount(request.UserId);
    }
}
