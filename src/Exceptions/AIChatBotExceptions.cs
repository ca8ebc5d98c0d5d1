/*
 * Builds localized application exceptions for callers to throw. Each factory returns a new
 * ApplicationException naming a resource key and its resource type. Messages specific to the chat
 * bot come from AIChatBotResource, while the not-found and access-denied cases reuse CoreResource
 * keys. The not-found factories all share CoreResource.Record_Not_Found and differ only in two
 * placeholders: a resource-based label for the kind of record, then the searched key as plain
 * text. The class is internal and static, so it is reachable only inside its own assembly.
 */
using System.Collections.Generic;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Exceptions;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Resources;
using ApplicationException = SeldeLia.DevKit.Application.Exceptions.ApplicationException;

namespace SeldeLia.DevKit.AIChatBot.Exceptions;

internal static class AIChatBotExceptions
{
    public static ApplicationException WidgetBotNotFound()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.WidgetBotNotFound),
            typeof(AIChatBotResource));
    }

    /// <summary>
    /// Placeholder order is the same in every not-found factory here: the record kind first, then
    /// searchedKey as plain text. For searchedKey "abc", the list holds the label built from
    /// AIChatBotResource.Embedding followed by "abc".
    /// </summary>
    public static ApplicationException EmbeddingNotFound(string searchedKey)
    {
        var placeholders = new List<MessagePlaceholder>
        {
            MessagePlaceholder.CreateResource(AIChatBotResource.Embedding, typeof(AIChatBotResource)),
            MessagePlaceholder.CreatePlainText(searchedKey)
        };

        return new ApplicationException(
            nameof(CoreResource.Record_Not_Found),
            typeof(CoreResource),
            placeholders);
    }

    public static ApplicationException BotNotFound(string searchedKey)
    {
        var placeholders = new List<MessagePlaceholder>
        {
            MessagePlaceholder.CreateResource(AIChatBotResource.Bot, typeof(AIChatBotResource)),
            MessagePlaceholder.CreatePlainText(searchedKey)
        };

        return new ApplicationException(
            nameof(CoreResource.Record_Not_Found),
            typeof(CoreResource),
            placeholders);
    }

    /// <summary>
    /// NotEnoughCredits, BotIsNotActive and AuthenticationIsRequired carry no placeholders, so
    /// their messages come from the resource key alone.
    /// </summary>
    public static ApplicationException NotEnoughCredits()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Not_Enough_Credits),
            typeof(AIChatBotResource));
    }

    public static ApplicationException BotIsNotActive()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Bot_Is_Not_Active),
            typeof(AIChatBotResource));
    }

    public static ApplicationException AuthenticationIsRequired()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Authentication_Is_Required),
            typeof(AIChatBotResource));
    }

    public static ApplicationException MessageExceedsMaxInputTokens()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Message_Exceeds_MaxInput_Tokens),
            typeof(AIChatBotResource));
    }

    /// <summary>
    /// The three rate-limit factories, for day, hour and minute, each map to their own resource
    /// key, so the caller picks which window was exceeded.
    /// </summary>
    public static ApplicationException MaxRequestsPerDayExceeded()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Max_Requests_Per_Day_Exceeded),
            typeof(AIChatBotResource));
    }

    public static ApplicationException MaxRequestsPerHourExceeded()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Max_Requests_Per_Hour_Exceeded),
            typeof(AIChatBotResource));
    }

    public static ApplicationException MaxRequestsPerMinuteExceeded()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.Max_Requests_Per_Minute_Exceeded),
            typeof(AIChatBotResource));
    }

    /// <summary>
    /// AccessDenied draws on CoreResource rather than AIChatBotResource, so it shares the generic
    /// message.
    /// </summary>
    public static ApplicationException AccessDenied()
    {
        return new ApplicationException(
            nameof(CoreResource.Access_Denied),
            typeof(CoreResource));
    }

    /// <summary>
    /// The resource key is ChatReviewIsNotAllow, which differs from the method name. Renaming
    /// either side must keep nameof pointing at the existing resource property.
    /// </summary>
    public static ApplicationException ChatReviewIsNotAllowed()
    {
        return new ApplicationException(
           nameof(AIChatBotResource.ChatReviewIsNotAllow),
           typeof(AIChatBotResource));
    }

    public static ApplicationException ChatNotFound(string searchedKey)
    {
        var placeholders = new List<MessagePlaceholder>
        {
            MessagePlaceholder.CreateResource(AIChatBotResource.Chat, typeof(AIChatBotResource)),
            MessagePlaceholder.CreatePlainText(searchedKey)
        };

        return new ApplicationException(
            nameof(CoreResource.Record_Not_Found),
            typeof(CoreResource),
            placeholders);
    }

    public static ApplicationException CreditNotFound(string searchedKey)
    {
        var placeholders = new List<MessagePlaceholder>
        {
            MessagePlaceholder.CreateResource(AIChatBotResource.Credits, typeof(AIChatBotResource)),
            MessagePlaceholder.CreatePlainText(searchedKey)
        };

        return new ApplicationException(
            nameof(CoreResource.Record_Not_Found),
            typeof(CoreResource),
            placeholders);
    }

    /// <summary>
    /// Takes the message id as the plain-text placeholder after the Message label.
    /// </summary>
    public static ApplicationException MessageNotFound(string messageId)
    {
        var placeholders = new List<MessagePlaceholder>
        {
            MessagePlaceholder.CreateResource(AIChatBotResource.Message, typeof(AIChatBotResource)),
            MessagePlaceholder.CreatePlainText(messageId)
        };

        return new ApplicationException(
            nameof(CoreResource.Record_Not_Found),
            typeof(CoreResource),
            placeholders);
    }

    /// <summary>
    /// AIResponseFailed and AIImageGenerationFailed carry no placeholders, so nothing about the
    /// failure itself reaches the message.
    /// </summary>
    public static ApplicationException AIResponseFailed()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.AI_Response_Failed),
            typeof(AIChatBotResource));
    }

    public static ApplicationException AIImageGenerationFailed()
    {
        return new ApplicationException(
            nameof(AIChatBotResource.AI_Image_Generation_Failed),
            typeof(AIChatBotResource));
    }
}
