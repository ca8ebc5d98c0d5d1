/*
 * Input for sending a message: content, an optional chat id and metadata, and attachments given as
 * base64 strings. Content and attachments are tagged DoNotLog.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Attributes;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class SendMessageDto
{
    /// <summary>
    /// Content has no Required attribute, so a null message passes annotation validation.
    /// </summary>
    [DoNotLog]
    public string? Content { get; set; }
    public string? ChatId { get; set; }

    [Display(Name = nameof(AIChatBotResource.Metadata), ResourceType = typeof(AIChatBotResource))]
    public Dictionary<string, string>? Metadata { get; set; }

    [DoNotLog]
    [Display(Name = nameof(AIChatBotResource.Attachments), ResourceType = typeof(AIChatBotResource))]
    public List<string>? AttachmentsBase64 { get; set; }
}
