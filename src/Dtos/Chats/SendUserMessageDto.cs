/*
 * Has the same shape as SendMessageDto, except that the attachment list is named Attachments and
 * nothing here states its encoding.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class SendUserMessageDto
{
    /// <summary>
    /// As in SendMessageDto, Content has no Required attribute.
    /// </summary>
    [DoNotLog]
    public string? Content { get; set; }
    public string? ChatId { get; set; }

    [Display(Name = nameof(AIChatBotResource.Metadata), ResourceType = typeof(AIChatBotResource))]
    public Dictionary<string, string>? Metadata { get; set; }

    [DoNotLog]
    [Display(Name = nameof(AIChatBotResource.Attachments), ResourceType = typeof(AIChatBotResource))]
    public List<string>? Attachments { get; set; }
}
