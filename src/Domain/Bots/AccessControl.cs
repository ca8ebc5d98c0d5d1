/*
 * Holds a bot's access rules as a value object that can only be built through Create or
 * CreateDefault. Both go through the private constructor, which runs CheckPolicies before the
 * object is returned. The private setters keep every field fixed after construction except Status,
 * which SetStatus changes without running the checks again.
 */
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Who may use a bot and how much. A request limit of 0 means unlimited; credits can be required only
/// from authenticated users.
/// </summary>
public record AccessControl : BaseValueObject
{
    /// <summary>
    /// The constructor is private, so every instance has passed CheckPolicies. MaxInputTokens may
    /// be null and is never checked.
    /// </summary>
    private AccessControl(bool requiresAuthentication, int? maxInputTokens, int maxRequestsPerDay,
        int maxRequestsPerHour, int maxRequestsPerMinute, bool requiresCredit, int freeCredits,
        BotAccessStatus status, bool debugeMode, bool assignedToWidget)
    {
        RequiresAuthentication = requiresAuthentication;
        MaxInputTokens = maxInputTokens;
        MaxRequestsPerDay = maxRequestsPerDay;
        MaxRequestsPerHour = maxRequestsPerHour;
        MaxRequestsPerMinute = maxRequestsPerMinute;
        RequiresCredit = requiresCredit;
        FreeCredits = freeCredits;
        Status = status;
        DebugeMode = debugeMode;
        AssignedToWidget = assignedToWidget;

        // Validation runs after every property is set, because CheckPolicies reads the properties,
        // not the parameters.
        CheckPolicies();
    }

    public bool RequiresAuthentication { get; private set; }
    public int? MaxInputTokens { get; private set; }
    public int MaxRequestsPerDay { get; private set; }
    public int MaxRequestsPerHour { get; private set; }
    public int MaxRequestsPerMinute { get; private set; }
    public bool RequiresCredit { get; private set; }
    public int FreeCredits { get; private set; }
    public BotAccessStatus Status { get; private set; }
    public bool DebugeMode { get; private set; }
    public bool AssignedToWidget { get; private set; }

    /// <summary>
    /// Example: Create(false, null, 10, 0, 0, true, 5, …) throws, because credits are required
    /// while authentication is not.
    /// </summary>
    public static AccessControl Create(bool requiresAuthentication, int? maxInputTokens, int maxRequestsPerDay,
        int maxRequestsPerHour, int maxRequestsPerMinute, bool requiresCredit, int freeCredits,
        BotAccessStatus status, bool debugeMode, bool assignedToWidget)
        => new(requiresAuthentication, maxInputTokens, maxRequestsPerDay, maxRequestsPerHour, maxRequestsPerMinute,
               requiresCredit, freeCredits, status, debugeMode, assignedToWidget);

    /// <summary>
    /// Open to everyone, active, with no limits, no credits and no widget.
    /// </summary>
    public static AccessControl CreateDefault()
        => new(false, null, 0, 0, 0, false, 0, BotAccessStatus.Active, false, false);

    /// <summary>
    /// Changes the status in place, without the other checks.
    /// </summary>
    public void SetStatus(BotAccessStatus status) => Status = status;

    /// <summary>
    /// The checks run in order and the first failure throws. Each range error is given 0 as the
    /// minimum, so zero is accepted for every request limit and for free credits.
    /// </summary>
    protected override void CheckPolicies()
    {
        if (MaxRequestsPerDay < 0)
            throw BotExceptions.MaxRequestsPerDayMinRangeIsInvalid(0);
        if (MaxRequestsPerHour < 0)
            throw BotExceptions.MaxRequestsPerHourMinRangeIsInvalid(0);
        if (MaxRequestsPerMinute < 0)
            throw BotExceptions.MaxRequestsPerMinuteMinRangeIsInvalid(0);
        if (FreeCredits < 0)
            throw BotExceptions.FreeCreditsMinRangeIsInvalid(0);
        // This is the only rule that ties two fields together: requiring credit is valid only when
        // authentication is also required.
        if (RequiresCredit && !RequiresAuthentication)
            throw BotExceptions.CreditsCanNotBeRequiredIfAuthenticationIsNotRequired();
    }
}
