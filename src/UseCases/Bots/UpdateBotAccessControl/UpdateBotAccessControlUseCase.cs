/*
 * Changes a bot's access rules: whether it needs authentication or credit, its free credits, an
 * optional input token cap and its daily, hourly and per-minute request limits. The same command
 * also sets its status, debug mode and widget assignment. The command holds these values with
 * resource-based display names and required-field messages. The handler loads the bot and throws a
 * not-found exception if it is absent. It passes every value, together with the bot repository, to
 * the bot's own update method. It then stores the bot against the version read before the change
 * and publishes the bot's domain events.
 */
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdateBotAccessControl;

internal class UpdateBotAccessControlRequest : BaseCommand
{
    /// <summary>
    /// Copies each argument into the property of the same role.
    /// </summary>
    public UpdateBotAccessControlRequest(
        string id,
        bool requiresAuthentication,
        bool requiresCredit,
        int freeCredits,
        int? maxInputTokens,
        int maxRequestsPerDay,
        int maxRequestsPerHour,
        int maxRequestsPerMinute,
        BotAccessStatus status,
        bool debugeMode,
        bool assignedToWidget)
    {
        Id = id;
        RequiresAuthentication = requiresAuthentication;
        RequiresCredit = requiresCredit;
        FreeCredits = freeCredits;
        MaxInputTokens = maxInputTokens;
        MaxRequestsPerDay = maxRequestsPerDay;
        MaxRequestsPerHour = maxRequestsPerHour;
        MaxRequestsPerMinute = maxRequestsPerMinute;
        Status = status;
        DebugeMode = debugeMode;
        AssignedToWidget = assignedToWidget;
    }

    [Display(Name = nameof(AIChatBotResource.BotId), ResourceType = typeof(AIChatBotResource))]

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string Id { get; }

    /// <summary>
    /// Only this property and AssignedToWidget have public setters, so only they can be changed
    /// after construction.
    /// </summary>
    public bool DebugeMode { get; set; }

    public bool AssignedToWidget { get; set; }
    public bool RequiresAuthentication { get; }
    public bool RequiresCredit { get; }

    [Display(Name = nameof(AIChatBotResource.FreeCredits), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int FreeCredits { get; }

    /// <summary>
    /// This is nullable and is the only limit without a Required attribute.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.MaxInputTokens), ResourceType = typeof(AIChatBotResource))]
    public int? MaxInputTokens { get; }

    [Display(Name = nameof(AIChatBotResource.MaxRequestsPerDay), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxRequestsPerDay { get; }

    [Display(Name = nameof(AIChatBotResource.MaxRequestsPerHour), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxRequestsPerHour { get; }

    [Display(Name = nameof(AIChatBotResource.MaxRequestsPerMinute), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MaxRequestsPerMinute { get; }
    public BotAccessStatus Status { get; }
}

internal class UpdateBotAccessControlUseCase(
    IBotRepository botRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<UpdateBotAccessControlUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<UpdateBotAccessControlRequest, CommandResult>
{
    private readonly IBotRepository _botRepository = botRepository;

    public async Task<CommandResult> Handle(
        UpdateBotAccessControlRequest request,
        CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetByIdAsync(request.Id);

        if (bot is null)
        {
            throw AIChatBotExceptions.BotNotFound(request.Id);
        }

        // Captured before UpdateAccessControl changes the bot, so the save compares against the
        // version as loaded.
        var version = bot.Version;

        // The arguments are positional and follow UpdateAccessControl's order, not the request
        // constructor's. Here MaxInputTokens comes before the rate limits and RequiresCredit after
        // them, so reordering either signature means rechecking this call.
        bot.UpdateAccessControl(
            _botRepository,
            request.RequiresAuthentication,
            request.MaxInputTokens,
            request.MaxRequestsPerDay,
            request.MaxRequestsPerHour,
            request.MaxRequestsPerMinute,
            request.RequiresCredit,
            request.FreeCredits,
            request.Status,
            request.DebugeMode,
            request.AssignedToWidget);

        await _botRepository.ConcurrencySafeUpdateAsync(bot, version);

        // Domain events are published only after the save returns.
        await PublishDomainEventsAsync(bot.GetDomainEvents());

        // The result holds an empty message and the id of the updated bot.
        return CommandResult.Create(Constants.EmptyString, bot.Id);
    }
}
