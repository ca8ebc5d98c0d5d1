/*
 * Pairs a chat id with a string-to-string metadata dictionary. Both are nullable and carry only
 * display-name attributes, so annotation validation requires neither.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class UpdateChatMetadataDto
{
    [Display(Name = nameof(AIChatBotResource.ChatId), ResourceType = typeof(AIChatBotResource))]
    public string? ChatId { get; set; }

    [Display(Name = nameof(AIChatBotResource.Metadata), ResourceType = typeof(AIChatBotResource))]
    public Dictionary<string, string>? Metadata { get; set; }
}
