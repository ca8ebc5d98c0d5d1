/*
 * Bundles a chat with its per-message details and its totals of input tokens, output tokens and
 * credits, plus whether chat review is allowed.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using System.Collections.Generic;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class GetChatDetailsDto
{
    /// <summary>
    /// Chat and DetailedMessages start non-null.
    /// </summary>
    public GetChatDetailsDto()
    {
        Chat = new GetChatDto();
        DetailedMessages = new List<GetMessageDetailsDto>();
    }

    public int TotalInputTokens { get; set; }

    public int TotalOutputTokens { get; set; }

    public decimal TotalCredits { get; set; }

    public bool AllowChatReview { get; set; }

    public GetChatDto Chat { get; set; }

    public IEnumerable<GetMessageDetailsDto> DetailedMessages { get; set; }
}
