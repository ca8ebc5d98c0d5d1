using SeldeLia.DevKit.Contracts.Services;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetUserCredit;

/// <summary>
/// A user's credits grouped by bot: purchases and free grants, which carry no bot, less what expired
/// unspent, add up in one group, and each bot's usage is subtracted in its own, so the groups sum to
/// the balance.
/// </summary>
internal class GetUserCreditUseCase(
    IMapper mapper,
    ICreditRepository creditRepository,
    IBotRepository botRepository,
    IUserAccessorService userAccessorService,
    ILogger<GetUserCreditUseCase> logger)
    : BaseQueryHandler(mapper, logger),
      IRequestHandler<GetUserCreditRequest, IEnumerable<GetUserCreditDto>>
{
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IUserAccessorService _userAccessorService = userAccessorService;

    public async Task<IEnumerable<GetUserCreditDto>> Handle(GetUserCreditRequest request, CancellationToken cancellationToken)
    {
        var credits = await _creditRepository.GetUserCreditsByBot(request.UserId);
        var userEmail = await _userAccessorService.GetEmailByUserIdIfExists(request.UserId);

        var userCredits = new List<GetUserCreditDto>();
        foreach (var (botId, amount) in credits)
        {
            var bot = botId.IsNullOrEmptyOrWhiteSpace() ? null : await _botRepository.GetByIdAsync(botId);
            userCredits.Add(new GetUserCreditDto
            {
                BotId = botId,
                BotDisplayName = bot?.DisplayName ?? string.Empty,
                UserId = request.UserId,
                UserEmail = userEmail,
                Amount = amount
            });
        }

        return userCredits;
    }
}
