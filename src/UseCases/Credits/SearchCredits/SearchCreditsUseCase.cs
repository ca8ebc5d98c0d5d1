/*
 * Runs a paged credit search and returns one page together with the total match count. The term is
 * first normalized: blank input becomes empty, and an email that resolves to a known user is
 * replaced by that user's id. The same term and filters go to SearchAsync for the page and to
 * CountAsync for the total. Each mapped item then gets its user email, a plan name for purchases
 * and a bot name, one awaited lookup after another.
 */
using AutoMapper;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.Contracts.Services;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.SearchCredits;

internal class SearchCreditsUseCase(IMapper mapper,
                                    ICreditRepository creditRepository,
                                    ILogger<SearchCreditsUseCase> logger,
                                    IUserAccessorService userAccessorService,
                                    IPlanAccessorService planAccessorService,
                                    IBotRepository botRepository) : BaseQueryHandler(mapper, logger),
                                    IRequestHandler<SearchCreditsRequest, SearchOutputDto<GetCreditDto>>
{
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly IUserAccessorService _userAccessorService = userAccessorService;
    private readonly IPlanAccessorService _planAccessorService = planAccessorService;
    private readonly IBotRepository _botRepository = botRepository;

    public async Task<SearchOutputDto<GetCreditDto>> Handle(SearchCreditsRequest request,
                                                                                   CancellationToken cancellationToken)
    {
        //if user search for email then we search more precisely by user id
        var term = await ReplaceSearchedUserEmailWithUserId(request.Term);
        // Page number is passed before page size here, the reverse of the request's constructor
        // order.
        var credits = await _creditRepository.SearchAsync(term,
                                                            request.TransactionType,
                                                            request.PageNumber,
                                                            request.RecordsPerPage,
                                                            request.SortOrder,
                                                            request.FromDateTime,
                                                            request.ToDateTime);

        // CountAsync gets no paging or sort arguments, so TotalRecords counts every match; for
        // example, 45 matches at 20 per page lets a caller show 3 pages.
        long totalRecords = await _creditRepository.CountAsync(term,
                                                                request.TransactionType,
                                                                request.FromDateTime,
                                                                request.ToDateTime);

        // Mapped once and then changed in place by the loop below, so the enriched objects are the
        // ones returned in Items.
        var creditsdto = _mapper.Map<IEnumerable<GetCreditDto>>(credits);

        // Lookups run one at a time for each item, so a page of 20 credits makes up to 60 awaited
        // calls.
        foreach (var dto in creditsdto)
        {
            dto.UserEmail = await _userAccessorService.GetEmailByUserIdIfExists(dto.UserId);
            await GetPlanName(dto);
            await GetBotName(dto);
        }

        return new SearchOutputDto<GetCreditDto>()
        {
            TotalRecords = totalRecords,
            Items = creditsdto
        };
    }

    /// <summary>
    /// A null, empty or whitespace term becomes an empty string. Any other term is trimmed, and if
    /// it is a valid email with a matching user id, that id is returned instead. An email with no
    /// matching user, or any non-email text, is returned trimmed, so it still searches as plain
    /// text.
    /// </summary>
    private async Task<string> ReplaceSearchedUserEmailWithUserId(string term)
    {
        if (term.IsNullOrEmptyOrWhiteSpace())
            return string.Empty;

        // Trimming comes before the email check, so surrounding spaces do not stop an email from
        // being recognized.
        term = term.Trim();

        if (InputValidator.IsValidEmail(term))
        {
            var userId = await _userAccessorService.GetUserIdByEmailIfExists(term);
            if (!userId.IsNullOrEmptyOrWhiteSpace())
            {
                term = userId;
            }
        }

        return term;
    }

    /// <summary>
    /// Plan names are looked up only for purchase transactions, as in the single-credit query.
    /// </summary>
    private async Task GetPlanName(GetCreditDto creditDto)
    {
        if (creditDto.TransactionType == CreditTransactionType.Purchase)
        {
            creditDto.Purchase.PlanDisplayName = await _planAccessorService.GetPlanDisplayNameById(creditDto.Purchase.PlanId);
        }
    }

    /// <summary>
    /// When no bot is found, the item keeps its mapped BotDisplayName, and the search does not
    /// fail.
    /// </summary>
    private async Task GetBotName(GetCreditDto creditDto)
    {
        var bot = await _botRepository.GetByIdAsync(creditDto.BotId);
        if (bot == null)
            return;

        creditDto.BotDisplayName = bot.DisplayName;
    }
}
