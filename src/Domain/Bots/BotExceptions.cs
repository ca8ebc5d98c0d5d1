/*
 * Builds the domain exceptions that bot and prompt validation reports, without throwing them, so
 * each caller must throw the returned value itself. Each factory pairs a message key with the
 * resource type that holds it. Where present, it adds placeholders that fill in that message. Most
 * factories reuse generic keys such as "Required", "ALready_Exists" or "Min_Range_Error" from
 * CoreResource and name the offending field through an AIChatBotResource placeholder. The others
 * use keys specific to AIChatBotResource.
 */
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Resources;
using DomainException = SeldeLia.DevKit.Domain.Exceptions.DomainException;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Stateless factory methods; each call creates a new exception instance, so nothing is shared
/// between callers.
/// </summary>
internal static class BotExceptions
{
  #region Create, Update and Remove

  /// <summary>
  /// The generic "Required" key is looked up in CoreResource. The field name comes from a
  /// placeholder resolved against AIChatBotResource, so one message template serves every
  /// required-field check.
  /// </summary>
  public static DomainException ModelNameIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.ModelName, typeof(AIChatBotResource))]);
  }

  public static DomainException ApiKeyIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.ApiKey, typeof(AIChatBotResource))]);
  }

  public static DomainException PromptContentIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.Prompt, typeof(AIChatBotResource))]);
  }

  public static DomainException PromptTitleIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.Title, typeof(AIChatBotResource))]);
  }

  public static DomainException PromptSystemNameIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);
  }

  /// <summary>
  /// This uses the same "ALready_Exists" key as the other uniqueness checks. Only the placeholder
  /// changes, and it names the field whose value collided.
  /// </summary>
  public static DomainException PromptSystemNameMustBeUnique()
  {
    return new DomainException(
      "ALready_Exists",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);
  }

  /// <summary>
  /// This passes null for placeholders, so the message is the key's text alone with nothing
  /// substituted.
  /// </summary>
  internal static DomainException PromptSystemNameMustContainOnlyAlphanumericAndUnderscore()
  {
    return new DomainException(
      "SystemNameMustContainOnlyAlphanumericAndUnderscore",
      typeof(CoreResource),
      null);
  }
  #endregion

  #region Configure

  /// <summary>
  /// This is the same required-field pattern as the create and update checks, here naming the
  /// display name.
  /// </summary>
  public static DomainException DisplayNameIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.DisplayName, typeof(AIChatBotResource))]);
  }

  public static DomainException SystemNameIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);
  }

  public static DomainException DisplayNameMustBeUnique()
  {
    return new DomainException(
      "ALready_Exists",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.DisplayName, typeof(AIChatBotResource))]);
  }

  public static DomainException SystemNameMustBeUnique()
  {
    return new DomainException(
      "ALready_Exists",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);
  }

  /// <summary>
  /// The two placeholders are passed in this order: the localized field name, then the minimum as
  /// plain text. For example, min 1 yields the placeholders MaxRequestsPerDay and "1".
  /// </summary>
  internal static DomainException MaxRequestsPerDayMinRangeIsInvalid(int min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.MaxRequestsPerDay, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]);
  }

  internal static DomainException MaxRequestsPerHourMinRangeIsInvalid(int min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.MaxRequestsPerHour, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]);
  }

  internal static DomainException MaxRequestsPerMinuteMinRangeIsInvalid(int min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.MaxRequestsPerMinute, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]);
  }
  /// <summary>
  /// Like the other range checks, this produces "Min_Range_Error" with the field name first and the
  /// integer minimum rendered by ToString second.
  /// </summary>
  internal static DomainException FreeCreditsMinRangeIsInvalid(int min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.FreeCredits, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]);
  }

  internal static DomainException InputTokensPerCreditMinRangeIsInvalid(int min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.InputTokensPerCredit, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]
      );
  }

  internal static DomainException OutputTokensPerCreditMinRangeIsInvalid(int min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.OutputTokensPerCredit, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]
      );
  }

  /// <summary>
  /// The minimum is a decimal, and ToString without arguments formats it with the current culture.
  /// For example, 0.5 may appear as "0,5" under a culture that uses a comma separator.
  /// </summary>
  internal static DomainException CreditsPerRequestMinRangeIsInvalid(decimal min)
  {
    return new DomainException(
      "Min_Range_Error",
      typeof(CoreResource),
      [MessagePlaceholder.CreateResource(AIChatBotResource.CreditsPerRequest, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString())]);
  }

  /// <summary>
  /// This uses the two-argument constructor with a key held in AIChatBotResource rather than
  /// CoreResource, and no placeholder list is given.
  /// </summary>
  internal static DomainException CreditsCanNotBeRequiredIfAuthenticationIsNotRequired()
  {
    return new DomainException(
     "CreditsCanNotBeRequiredIfAuthenticationIsNotRequired", typeof(AIChatBotResource));
  }

  /// <summary>
  /// This has the same key, resource and null placeholders as the prompt system-name check above,
  /// so both produce the same message.
  /// </summary>
  internal static DomainException SystemNameMustContainOnlyAlphanumericAndUnderscore()
  {
    return new DomainException(
        "SystemNameMustContainOnlyAlphanumericAndUnderscore",
        typeof(CoreResource),
        null);
  }

  /// <summary>
  /// The key is looked up in AIChatBotResource exactly as spelled here. Renaming it would require
  /// the resource entry to change as well.
  /// </summary>
  internal static DomainException MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage()
  {
    return new DomainException(
      "MaxInputTokensIsLessThanPromptsTokensAndAMrginForMessage", typeof(AIChatBotResource));
  }

  internal static DomainException OnlyOneBotCanBeAssignedToWidget()
  {
    return new DomainException(
      "OnlyOneBotCanBeAssignedToWidget", typeof(AIChatBotResource));
  }

  /// <summary>
  /// Null is passed explicitly as the placeholders with a key from AIChatBotResource, so the
  /// message carries no substituted values.
  /// </summary>
  public static DomainException ImageGenerationOnlySupportedForGoogleProvider()
  {
    return new DomainException(
      "ImageGenerationOnlySupportedForGoogleProvider",
      typeof(AIChatBotResource), null);
  }

  /// <summary>
  /// The field name is inserted as the plain text "Culture" rather than a resource lookup, so it
  /// stays the same whatever the display culture.
  /// </summary>
  public static DomainException PromptCultureIsRequired()
  {
    return new DomainException(
      "Required",
      typeof(CoreResource),
      [MessagePlaceholder.CreatePlainText("Culture")]);
  }

  /// <summary>
  /// This reuses the generic "Not_Found" key with the literal text "Prompt Localizations", which is
  /// also not localized.
  /// </summary>
  public static DomainException NoLocalizationsAvailable()
  {
    return new DomainException(
      "Not_Found",
      typeof(CoreResource),
      [MessagePlaceholder.CreatePlainText("Prompt Localizations")]);
  }

  #endregion
}
