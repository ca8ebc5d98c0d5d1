/*
 * Returns one credit as a GetCreditDto enriched with data from other sources. The credit is loaded
 * and mapped first. The owner's email then comes from the user accessor, a plan display name is
 * added for purchase transactions, and the bot's display name is copied in when the bot is found.
 * Each enrichment runs in turn on the same DTO.
 */
using AutoMapper;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.Contracts.Services;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetCredit;

internal class GetCreditUseCase(IMapper mapper,
                                ICreditRepository creditRepository,
                                ILogger<GetCreditUseCase> logger,
                                IUserAccessorService userAccessorService,
                                IPlanAccessorService planAccessorService,
                                IBotRepository botRepository) : BaseQueryHandler(mapper, logger),
                                IRequestHandler<GetCreditRequest, GetCreditDto>
{
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly IUserAccessorService _userAccessorService = userAccessorService;
    private readonly IPlanAccessorService _planAccessorService = planAccessorService;
    private readonly IBotRepository _botRepository = botRepository;

    public async Task<GetCreditDto> Handle(GetCreditRequest request, CancellationToken cancellationToken)
    {
        var credit = await _creditRepository.GetByIdAsync(request.Id);
        // An unknown id throws CreditNotFound, so a partly filled DTO is never returned.
        if (credit == null)
            throw AIChatBotExceptions.CreditNotFound(request.Id);

        var creditDto = _mapper.Map<GetCreditDto>(credit);

        creditDto.UserEmail = await _userAccessorService.GetEmailByUserIdIfExists(creditDto.UserId);
        await GetPlanName(creditDto);
        await GetBotName(creditDto);

        return creditDto;
    }

    /// <summary>
    /// Only purchase transactions look up a plan; every other transaction type leaves the purchase
    /// data as the mapping produced it.
    /// </summary>
    private async Task GetPlanName(GetCreditDto creditDto)
    {
        if (creditDto.TransactionType == CreditTransactionType.Purchase)
        {
            creditDto.Purchase.PlanDisplayName = await _planAccessorService.GetPlanDisplayNameById(creditDto.Purchase.PlanId);
        }
    } 

    /// <summary>
    /// When no bot is found, BotDisplayName keeps whatever the mapping gave it, and the query still
    /// succeeds.
    /// </summary>
    private async Task GetBotName(GetCreditDto creditDto)
    {
        var bot = await _botRepository.GetByIdAsync(creditDto.BotId);
        if(bot == null)
            return;

        creditDto.BotDisplayName = bot.DisplayName;
    }
}
