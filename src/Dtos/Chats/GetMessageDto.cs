/*
 * Read model of one chat message: its content and sender, the prompts and embedding contexts tied
 * to it, optional metadata and attachments.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Attributes;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class GetMessageDto : GetEntityDto
{
    /// <summary>
    /// The constructor starts the three collections empty. Metadata is the only collection left
    /// nullable.
    /// </summary>
    public GetMessageDto()
    {
        Prompts = [];
        EmbeddingContexts = [];
        Attachments = [];
    }

    [DoNotLog]
    public string? Content { get; set; }
    public MessageSender Sender { get; set; }

    [DoNotLog]
    public IEnumerable<string> Prompts { get; set; }
    public IEnumerable<GetEmbeddingContextDto> EmbeddingContexts { get; set; }
    public Dictionary<string, string>? Metadata { get; set; }
    public IEnumerable<GetAttachmentDto> Attachments { get; set; }
}
