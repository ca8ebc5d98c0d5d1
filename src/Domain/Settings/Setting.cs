/*
 * Aggregate holding one user's preferences for one bot: theme, language and whether chat review is
 * allowed. New instances come only from CreateDefault, with dark theme and en-US. Every mutator
 * follows the same order. It changes the field, records a domain event carrying the current values
 * and tracks the change under the event's type name. It then runs CheckPolicies, which throws if
 * user id, bot id or language is blank.
 */
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

public sealed class Setting : AggregateRoot
{
    private Setting(string botId, string userId, ApplicationTheme theme, string language)
    {
        BotId = botId;
        UserId = userId;
        Theme = theme;
        Language = language;
        // New settings start with review allowed, so the first ToggleChatReview call disallows it.
        AllowChatReview = true;
        AddDomainEvent(new BotSettingCreated(
            Id,
            BotId,
            UserId,
            Theme,
            Language));

        TrackChange(nameof(BotSettingCreated));
        // Policies run after the event is added, so a blank botId or userId makes construction
        // throw.
        CheckPolicies();
    }

    public string BotId { get; private set; }
    public string UserId { get; private set; }
    public ApplicationTheme Theme { get; private set; }
    public string Language { get; private set; }
    public bool AllowChatReview { get; private set; }

    public static Setting CreateDefault(string botId, string userId)
        => new Setting(botId, userId, ApplicationTheme.Dark, "en-US");

    /// <summary>
    /// The new language is assigned without checks, and a blank value is rejected only by
    /// CheckPolicies after the event is added.
    /// </summary>
    public void UpdateLanguage(string language)
    {
        Language = language;

        AddDomainEvent(new BotLanguageSettingUpdated(
            Id,
            BotId,
            UserId,
            Theme,
            Language));

        TrackChange(nameof(BotLanguageSettingUpdated));
        CheckPolicies();
    }

    public void UpdateTheme(ApplicationTheme theme)
    {
        Theme = theme;

        AddDomainEvent(new BotThemeSettingUpdated(
            Id,
            BotId,
            UserId,
            Theme,
            Language));

        TrackChange(nameof(BotThemeSettingUpdated));
        CheckPolicies();
    }

    public void ToggleChatReview()
    {
        // Each call flips the flag and emits the matching event. Starting from true, call one
        // emits ChatReviewDisallowed and call two emits ChatReviewAllowed.
        AllowChatReview = !AllowChatReview;

        if (AllowChatReview)
        {
            AddDomainEvent(new ChatReviewAllowed(
                Id,
                BotId,
                UserId));

            TrackChange(nameof(ChatReviewAllowed));
        }
        else
        {
            AddDomainEvent(new ChatReviewDisallowed(
                Id,
                BotId,
                UserId));

            TrackChange(nameof(ChatReviewDisallowed));
        }

        CheckPolicies();
    }

    protected override void CheckInvariants() { }

    #region Core business rules

    /// <summary>
    /// Rejects null, empty or whitespace values for user id, then bot id, then language. The theme
    /// is not checked.
    /// </summary>
    private void CheckPolicies()
    {
        if (UserId.IsNullOrEmptyOrWhiteSpace())
        {
            throw SettingExceptions.UserIdIsRequired();
        }

        if (BotId.IsNullOrEmptyOrWhiteSpace())
        {
            throw SettingExceptions.BotIdIsRequired();
        }

        if (Language.IsNullOrEmptyOrWhiteSpace())
        {
            throw SettingExceptions.LanguageIsRequired();
        }
    }

    #endregion
}
