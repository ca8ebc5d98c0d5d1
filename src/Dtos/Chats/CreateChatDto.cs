/*
 * Carries the input for starting a chat: the bot, the user and the text of the first message, plus
 * the user's authentication state and optional free-form metadata.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Resources;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;


namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;
public class CreateChatDto
{
    /// <summary>
    /// The Display and Required attributes here take their label from AIChatBotResource and their
    /// error text from CoreResource.Required, so BotId, UserId and FirstMessageContent must all be
    /// present for validation to pass.
    /// </summary>
    [Display(Name = nameof(AIChatBotResource.BotId), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; set; }

    [Display(Name = nameof(AIChatBotResource.UserId), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string UserId { get; set; }

    [Display(Name = nameof(AIChatBotResource.FirstMessageContent), ResourceType = typeof(AIChatBotResource))]
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string FirstMessageContent { get; set; }

    public UserAuthenticationState AuthenticationState { get; set; }

    [Display(Name = nameof(AIChatBotResource.Metadata), ResourceType = typeof(AIChatBotResource))]
    public Dictionary<string, string> Metadata { get; set; }
}
