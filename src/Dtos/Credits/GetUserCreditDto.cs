/*
 * Summarises a user's credit amount for one bot, with readable bot and user names.
 */
namespace SeldeLia.DevKit.AIChatBot.Dtos.Credits;

public class GetUserCreditDto
{
    public string BotId { get; set; }
    public string BotDisplayName { get; set; }
    public string UserId { get; set; }
    public string UserEmail { get; set; }
    public decimal Amount { get; set; }
}
