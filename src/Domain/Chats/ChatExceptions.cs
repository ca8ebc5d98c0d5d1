/*
 * Builds the DomainException objects that chat domain checks throw, such as Message.CheckPolicies
 * when content is empty or whitespace. Each factory returns a new exception without throwing, so
 * the caller decides when to throw it.
 */
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.Domain.Exceptions;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

internal static class ChatExceptions {

    /// <summary>
    /// The shared "Required" key is looked up in CoreResource, and the only placeholder is a
    /// resource name from AIChatBotResource, so one message template serves every required field.
    /// </summary>
    public static DomainException BotIdIsRequired() {
        return new DomainException("Required", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.BotId, typeof(AIChatBotResource)) ]);
    }
    public static DomainException UserIdIsRequired() {
        return new DomainException("Required", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.UserId, typeof(AIChatBotResource)) ]);
    }
    public static DomainException PreviewIsRequired() {
        return new DomainException("Required", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.Preview, typeof(AIChatBotResource)) ]);
    }
    public static DomainException ContentIsRequired() {
        return new DomainException("Required", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.Content, typeof(AIChatBotResource)) ]);
    }
    public static DomainException FileNameIsRequired() {
        return new DomainException("Required", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.FileName, typeof(AIChatBotResource)) ]);
    }
    public static DomainException FileUrlIsRequired() {
        return new DomainException("Required", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.FileUrl, typeof(AIChatBotResource)) ]);
    }
    /// <summary>
    /// Uses the "Min_Range_Error" key with two placeholders in order: the Tokens resource name,
    /// then the minimum as plain text, so a minimum of 1 fills in "1".
    /// </summary>
    internal static DomainException TokensMinRangeIsInvalid(int min) {
        return new DomainException("Min_Range_Error", typeof(CoreResource), [ MessagePlaceholder.CreateResource(AIChatBotResource.Tokens, typeof(AIChatBotResource)), MessagePlaceholder.CreatePlainText(min.ToString()) ]);
    }
}
