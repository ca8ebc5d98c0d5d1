/*
 * Defines the bot aggregate, which holds a chat bot's names, encrypted model credentials, credit
 * pricing, access-control settings and its prompts. Every state-changing behavior follows the same
 * pattern: assign the new values, validate them, then record a domain event and a tracked change
 * under the event's name. Repository-backed rules in CheckPolicies run at creation, on
 * primary-info updates and on real access-control changes. The prompt-token budget rule lives in
 * the CheckInvariants override.
 */
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;
using SeldeLia.DevKit.Domain.Services;
namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public sealed class Bot : AggregateRoot
{
    #region Constructor

    /// <summary>
    /// Private, so bots are only built through Create, which hands in an already-encrypted key. At
    /// this point the per-credit token fields are still 0 and CreditsPerRequest is null. The credit
    /// rule in CheckPolicies therefore passes only if the default access control does not require
    /// credit.
    /// </summary>
    private Bot
    (
        IBotRepository botRepository,
        string displayName,
        string systemName,
        string encryptedApiKey,
        AIChatProvider provider,
        string modelName,
        string endpoint,
        BotType botType
    )
    {
        DisplayName = displayName;
        SystemName = systemName;
        BotType = botType;
        LLMParameters = LLMParameters.Create(encryptedApiKey, provider,
                                             modelName, endpoint);
        AccessControl = AccessControl.CreateDefault();
        Prompts = [];

        // Runs only after every property is assigned, because the rules read DisplayName,
        // SystemName, BotType, LLMParameters and AccessControl. A violation throws before any
        // event is added.
        CheckPolicies(botRepository);

        AddDomainEvent(new BotCreated(Id, DisplayName, SystemName, LLMParameters.Provider));
        TrackChange(nameof(BotCreated));
    }

    #endregion

    #region Properties

    public string? EmbeddingId { get; private set; }
    public string DisplayName { get; private set; }
    public string SystemName { get; private set; }
    public int InputTokensPerCredit { get; private set; }
    public int OutputTokensPerCredit { get; private set; }
    public decimal? CreditsPerRequest { get; private set; }
    public AccessControl AccessControl { get; private set; }
    public LLMParameters LLMParameters { get; private set; }
    /// <summary>
    /// The only property with a public setter, so callers can replace the list directly without
    /// going through the uniqueness check in CreatePrompt.
    /// </summary>
    public List<Prompt> Prompts { get; set; }
    /// <summary>
    /// Skips inactive prompts, sorts the rest by ascending Order, and resolves each one for the
    /// given culture.
    /// </summary>
    public List<LocalizedPrompt> GetLocalizedPrompts(ICulture culture)
    => [.. Prompts.Where(p => p.Status == PromptStatus.Active)
                  .OrderBy(p => p.Order)
                  .Select(p => p.GetLocalizedPrompt(culture))];
    public BotType BotType { get; private set; }

    #endregion

    #region Factory Methods

    public static Bot Create
    (
        IBotRepository botRepository,
        IEncryptionService encryptionService,
        string displayName,
        string systemName,
        string apiKey,
        AIChatProvider provider,
        string modelName,
        string endpoint,
        BotType botType
    )
    {
        // The plain key is encrypted here, so the constructor and LLMParameters only ever receive
        // ciphertext.
        var encryptedApiKey = encryptionService.EncryptText(apiKey);
        return new Bot(botRepository, displayName, systemName,
                       encryptedApiKey, provider, modelName, endpoint, botType);
    }

    #endregion

    #region Behaviors

    /// <summary>
    /// Every field is assigned before CheckPolicies runs. If a rule throws, this instance already
    /// holds the new values, and no event or change is recorded.
    /// </summary>
    public void UpdatePrimaryInfo(IBotRepository botRepository,
                                  IEncryptionService encryptionService,
                                  string? embeddingId,
                                  string displayName,
                                  string systemName,
                                  int inputTokensPerCredit,
                                  int outputTokensPerCredit,
                                  string? apiKey,
                                  AIChatProvider provider,
                                  string modelName,
                                  string endpoint,
                                  float? temperature,
                                  float? topP,
                                  float? frequencyPenalty,
                                  float? presencePenalty,
                                  int? maxOutputTokens,
                                  int? topK,
                                  BotType botType,
                                  decimal? creditsPerRequest)
    {
        EmbeddingId = embeddingId;
        DisplayName = displayName;
        SystemName = systemName;
        BotType = botType;
        InputTokensPerCredit = inputTokensPerCredit;
        OutputTokensPerCredit = outputTokensPerCredit;
        CreditsPerRequest = creditsPerRequest;

        // The stored key is already encrypted, so this compares ciphertext with the incoming plain
        // key; a caller that echoes back the stored value, or sends no key, keeps it unchanged
        // instead of encrypting it a second time.
        var newApiKey = LLMParameters.ApiKey;
        if (apiKey is not null && newApiKey != apiKey)
        {
            newApiKey = encryptionService.EncryptText(apiKey);
        }

        // Rebuilds the whole parameter set rather than patching it. Sampling settings left null
        // are passed through as null.
        LLMParameters = LLMParameters.Create(newApiKey, provider, modelName, endpoint,
                                             maxOutputTokens, temperature, topP,
                                             frequencyPenalty, presencePenalty, topK);

        CheckPolicies(botRepository);

        AddDomainEvent(new BotPrimaryInfoUpdated(Id, SystemName, LLMParameters.Provider));
        TrackChange(nameof(BotPrimaryInfoUpdated));
    }

    public void RemoveEmbedding()
    {
        // Clears the id to an empty string, not null.
        EmbeddingId = string.Empty;

        AddDomainEvent(new BotEmbeddingRemoved(Id, SystemName));
        TrackChange(nameof(BotEmbeddingRemoved));
    }

    /// <summary>
    /// An unknown id returns silently with no event. The name clash check excludes the prompt
    /// itself, so it can keep its own SystemName.
    /// </summary>
    public void UpdatePrompt(ICulture culture, string id, string content,
                             PromptType type, string title, string systemName,
                             int order, PromptStatus status, int tokens)
    {
        var prompt = Prompts.FirstOrDefault(p => p.Id == id);
        if (prompt is null)
            return;

        // Compares names with ordinary string equality, which is case-sensitive, and includes
        // inactive prompts.
        var existingPrompt = Prompts.FirstOrDefault(p => p.SystemName == systemName && p.Id != id);
        if (existingPrompt is not null)
            throw BotExceptions.PromptSystemNameMustBeUnique();

        prompt.Update(culture, content, type, title, systemName, order, status, tokens);

        AddDomainEvent(new PromptUpdated(Id, prompt.Id, prompt.Type));
        TrackChange(nameof(PromptUpdated));
    }

    /// <summary>
    /// Missing ids are ignored without an event.
    /// </summary>
    public void RemovePrompt(string id)
    {
        var prompt = Prompts.FirstOrDefault(p => p.Id == id);
        if (prompt is null)
            return;

        Prompts.Remove(prompt);

        AddDomainEvent(new PromptRemoved(Id, prompt.Id, prompt.Type));
        TrackChange(nameof(PromptRemoved));
    }

    /// <summary>
    /// Any existing prompt with the same SystemName, active or not, blocks creation.
    /// </summary>
    public void CreatePrompt(ICulture culture, string content,
                             PromptType type, string title, string systemName,
                             int order, PromptStatus status, int tokens)
    {
        var existingPrompt = Prompts.FirstOrDefault(p => p.SystemName == systemName);
        if (existingPrompt is not null)
            throw BotExceptions.PromptSystemNameMustBeUnique();

        var prompt = Prompt.Create(culture, content, type, title, systemName, order, status, tokens);
        Prompts.Add(prompt);

        AddDomainEvent(new PromptCreated(Id, prompt.Id, prompt.Type));
        TrackChange(nameof(PromptCreated));
    }

    public void UpdateAccessControl(IBotRepository botRepository,
                                    bool requiresAuthentication,
                                    int? maxInputTokens,
                                    int maxRequestsPerDay,
                                    int maxRequestsPerHour,
                                    int maxRequestsPerMinute,
                                    bool requiresCredit,
                                    int freeCredits,
                                    BotAccessStatus status,
                                    bool debugeMode,
                                    bool assignedToWidget)
    {
        var newAccessControl = AccessControl.Create(requiresAuthentication, maxInputTokens,
                                                    maxRequestsPerDay, maxRequestsPerHour,
                                                    maxRequestsPerMinute, requiresCredit,
                                                    freeCredits, status, debugeMode,
                                                    assignedToWidget);

        // When Equals reports the new settings equal to the current ones, the method returns
        // early. It then skips the policy checks, the event and the tracked change.
        if (AccessControl.Equals(newAccessControl))
            return;

        AccessControl = newAccessControl;
        CheckPolicies(botRepository);

        AddDomainEvent(new BotAccessControlUpdated(Id, SystemName, LLMParameters.Provider));
        TrackChange(nameof(BotAccessControlUpdated));
    }

    /// <summary>
    /// Changes the status on the existing AccessControl object and does not run CheckPolicies. The
    /// event is raised even if the bot was already inactive.
    /// </summary>
    public void SetAsInactive()
    {
        AccessControl.SetStatus(BotAccessStatus.Inactive);

        AddDomainEvent(new BotSetAsInactive(Id, SystemName, LLMParameters.Provider));
        TrackChange(nameof(BotSetAsInactive));
    }

    /// <summary>
    /// Mirrors SetAsInactive: it raises the event even if the status was already active.
    /// </summary>
    public void SetAsActive()
    {
        AccessControl.SetStatus(BotAccessStatus.Active);

        AddDomainEvent(new BotSetAsActive(Id, SystemName, LLMParameters.Provider));
        TrackChange(nameof(BotSetAsActive));
    }

    #endregion

    #region Helper Methods

    protected override void CheckInvariants()
    {
        EnsureMaxInputTokensIsValid();
    }

    private void EnsureMaxInputTokensIsValid()
    {
        // A null limit means no input-token ceiling, so there is nothing to check.
        if (AccessControl.MaxInputTokens is null)
            return;

        const int roughAmountOfTokensPerMessageNotConsideredInPrompt = 200;

        // Counts only the first localization of each active prompt that has localizations, so
        // other cultures' token counts are ignored. Example: with MaxInputTokens 1000, active
        // prompts of 500 and 350 tokens give 850 + 200 = 1050 > 1000 and throw, while 300 and 400
        // give 900 and pass.
        var totalPromptsTokens = Prompts.Where(p => p.Status == PromptStatus.Active)
                                        .Where(p => p.Localizations.Any())
                                        .Sum(p => p.Localizations.First().Tokens);

        if (totalPromptsTokens + roughAmountOfTokensPerMessageNotConsideredInPrompt >
            AccessControl.MaxInputTokens.GetValueOrDefault())
        {
            throw BotExceptions.MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage();
        }
    }

    /// <summary>
    /// The checks run in a fixed order and the first failure throws, so only one violation is
    /// reported per call.
    /// </summary>
    private void CheckPolicies(IBotRepository botRepository)
    {

        if (AccessControl.AssignedToWidget)
        {
            // Passes the bot's own Id, so the repository can ignore this bot when looking for
            // another widget-assigned one.
            if (!botRepository.NoBotIsAssignedToWidget(Id))
            {
                throw BotExceptions.OnlyOneBotCanBeAssignedToWidget();
            }
        }

        if (DisplayName.IsNullOrEmptyOrWhiteSpace())
        {
            throw BotExceptions.DisplayNameIsRequired();
        }

        // Both uniqueness lookups receive Id so that the bot's own stored row does not count as a
        // duplicate during updates.
        if (!botRepository.DisplayNameIsUnique(Id, DisplayName))
        {
            throw BotExceptions.DisplayNameMustBeUnique();
        }

        if (SystemName.IsNullOrEmptyOrWhiteSpace())
        {
            throw BotExceptions.SystemNameIsRequired();
        }

        if (!SystemName.IsAlphanumericAndUnderscore())
        {
            throw BotExceptions.SystemNameMustContainOnlyAlphanumericAndUnderscore();
        }

        if (!botRepository.SystemNameIsUnique(Id, SystemName))
        {
            throw BotExceptions.SystemNameMustBeUnique();
        }


        if (CreditsPerRequest is not null)
        {
            // Zero or negative values throw; null means the bot does not use a flat per-request
            // price.
            if (CreditsPerRequest <= 0)
                throw BotExceptions.CreditsPerRequestMinRangeIsInvalid(min: 1);
        }

        // With credit required and no flat price, both token-based rates must be at least 1. When
        // CreditsPerRequest is set, the token rates are not checked at all.
        if (AccessControl.RequiresCredit)
        {
            if (CreditsPerRequest is null)
            {
                if (InputTokensPerCredit < 1)
                {
                    throw BotExceptions.InputTokensPerCreditMinRangeIsInvalid(min: 1);
                }

                if (OutputTokensPerCredit < 1)
                {
                    throw BotExceptions.OutputTokensPerCreditMinRangeIsInvalid(min: 1);
                }
            }
        }

        // Image-generation bots must use the Google provider. This applies regardless of the
        // access-control settings.
        if (BotType == BotType.ImageGeneration && LLMParameters.Provider != AIChatProvider.Google)
        {
            throw BotExceptions.ImageGenerationOnlySupportedForGoogleProvider();
        }
    }

    #endregion
}
