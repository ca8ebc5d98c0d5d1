/*
 * Builds localized domain exceptions without throwing them. Each method returns a new
 * DomainException made of a message key, the resource type that holds that key, and an optional
 * list of placeholders. Field names go in as resource placeholders from AIChatBotResource so they
 * are localized too, while numbers go in as plain text. Callers throw the returned instance
 * themselves.
 */
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.Domain.Exceptions;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

internal static class SettingExceptions
{
    /// <summary>
    /// Shares the generic Required key from CoreResource; only the placeholder naming the field
    /// differs between the Required factories.
    /// </summary>
    public static DomainException UserIdIsRequired()
    {
        return new DomainException("Required",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.UserId, typeof(AIChatBotResource))]);
    }

    public static DomainException BotIdIsRequired()
    {
        return new DomainException("Required",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.BotId, typeof(AIChatBotResource))]);
    }

    public static DomainException LanguageIsRequired()
    {
        return new DomainException("Required",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.Language, typeof(AIChatBotResource))]);
    }

    public static DomainException PromptTitleIsRequired()
    {
        return new DomainException("Required",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.Title, typeof(AIChatBotResource))]);
    }

    public static DomainException DisplayNameIsRequired()
    {
        return new DomainException("Required",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.DisplayName, typeof(AIChatBotResource))]);
    }

    public static DomainException SystemNameIsRequired()
    {
        return new DomainException("Required",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);
    }

    /// <summary>
    /// Uniqueness failures reuse one CoreResource key and differ only in which field name fills the
    /// placeholder.
    /// </summary>
    public static DomainException DisplayNameMustBeUnique()
    {
        return new DomainException("ALready_Exists",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.DisplayName, typeof(AIChatBotResource))]);
    }

    public static DomainException SystemNameMustBeUnique()
    {
        return new DomainException("ALready_Exists",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);
    }

    /// <summary>
    /// The Min_Range_Error factories pass two placeholders in order, the field name and then the
    /// minimum. For min 1, the second placeholder is the plain text "1", formatted with the current
    /// culture by int.ToString().
    /// </summary>
    internal static DomainException MaxRequestsPerDayMinRangeIsInvalid(int min)
    {
        return new DomainException("Min_Range_Error",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.MaxRequestsPerDay, typeof(AIChatBotResource)),
                MessagePlaceholder.CreatePlainText(min.ToString())]);
    }

    internal static DomainException MaxRequestsPerHourMinRangeIsInvalid(int min)
    {
        return new DomainException("Min_Range_Error",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.MaxRequestsPerHour, typeof(AIChatBotResource)),
                MessagePlaceholder.CreatePlainText(min.ToString())]);
    }

    internal static DomainException MaxRequestsPerMinuteMinRangeIsInvalid(int min)
    {
        return new DomainException("Min_Range_Error",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.MaxRequestsPerMinute, typeof(AIChatBotResource)),
                MessagePlaceholder.CreatePlainText(min.ToString())]);
    }

    /// <summary>
    /// Same two-placeholder shape as the request limits, here naming the free credits field.
    /// </summary>
    internal static DomainException FreeCreditsMinRangeIsInvalid(int min)
    {
        return new DomainException("Min_Range_Error",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.FreeCredits, typeof(AIChatBotResource)),
                MessagePlaceholder.CreatePlainText(min.ToString())]);
    }

    /// <summary>
    /// The input and output token factories differ only in the field resource they name.
    /// </summary>
    internal static DomainException InputTokensPerCreditMinRangeIsInvalid(int min)
    {
        return new DomainException("Min_Range_Error",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.InputTokensPerCredit, typeof(AIChatBotResource)),
                MessagePlaceholder.CreatePlainText(min.ToString())]);
    }

    internal static DomainException OutputTokensPerCreditMinRangeIsInvalid(int min)
    {
        return new DomainException("Min_Range_Error",
            typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.OutputTokensPerCredit, typeof(AIChatBotResource)),
                MessagePlaceholder.CreatePlainText(min.ToString())]);
    }

    /// <summary>
    /// Takes its message key from AIChatBotResource rather than CoreResource and passes null
    /// instead of a placeholder list.
    /// </summary>
    internal static DomainException CreditsCanNotBeRequiredIfAuthenticationIsNotRequired()
    {
        return new DomainException("CreditsCanNotBeRequiredIfAuthenticationIsNotRequired",
            typeof(AIChatBotResource),
            null);
    }

    /// <summary>
    /// Unlike its neighbours without placeholders, this message key is looked up in CoreResource.
    /// </summary>
    internal static DomainException SystemNameMustContainOnlyAlphanumericAndUnderscore()
    {
        return new DomainException("SystemNameMustContainOnlyAlphanumericAndUnderscore",
            typeof(CoreResource),
            null);
    }

    /// <summary>
    /// The message key is identical to the method name and is looked up in AIChatBotResource;
    /// changing the string changes which resource entry is used.
    /// </summary>
    internal static DomainException MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage()
    {
        return new DomainException("MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage",
            typeof(AIChatBotResource),
            null);
    }
}
