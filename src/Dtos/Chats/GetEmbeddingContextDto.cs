/*
 * Pairs a similarity Score with the text Content it belongs to.
 */
using SeldeLia.DevKit.Core.Attributes;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class GetEmbeddingContextDto
{
    public float Score { get; set; }

    [DoNotLog]
    public string Content { get; set; }
}
