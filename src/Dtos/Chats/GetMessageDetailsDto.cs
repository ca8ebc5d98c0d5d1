/*
 * Pairs one message with its credit record, and the constructor creates both so neither starts
 * null.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;
public class GetMessageDetailsDto
{
    public GetMessageDetailsDto()
    {
        Message = new GetMessageDto();
        Credit = new GetCreditDto();
    }

    public GetMessageDto Message { get; set; }
    public GetCreditDto Credit { get; set; }
}
