/*
 * Carries the input for starting a chat as a command that cannot be changed after construction:
 * the bot, the user, the first message text, the caller's authentication state and optional string
 * metadata. Data-annotation attributes mark the three strings as required and take their display
 * names and error messages from resource classes, so a validator reading these attributes can
 * report a missing value under a localized name.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.CreateChat;

internal class CreateChatRequest : BaseCommand
{
    /// <summary>
    /// Every property is get-only, so the values are fixed here; metadata stays null when the
    /// caller omits it.
    /// </summary>
    public CreateChatRequest(string botId, string userId, string firstMessageContent,
        UserAuthenticationState authenticationState, Dictionary<string, string>? metadata = null)
    {
        BotId = botId;
        UserId = userId;
        FirstMessageContent = firstMessageContent;
        AuthenticationState = authenticationState;
        Metadata = metadata;
    }

    [Display(Name = nameof(BotId), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; }

    [Display(Name = nameof(UserId), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string UserId { get; }

    [Display(Name = nameof(FirstMessageContent), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string FirstMessageContent { get; }

    /// <summary>
    /// This property has no validation or display attributes, unlike the strings around it.
    /// </summary>
    public UserAuthenticationState AuthenticationState { get; }

    [Display(Name = nameof(Metadata), ResourceType = typeof(AIChatBotResource))]
    public Dictionary<string, string>? Metadata { get; }
}
