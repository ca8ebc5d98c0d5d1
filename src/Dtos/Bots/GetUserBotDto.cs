/*
 * One bot's id, names and credit flag, paired with chat and message counts and a decimal credit
 * amount.
 */
namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public class GetUserBotDto
{
    public string? BotId { get; set; }
    public bool BotRequiresCredit { get; set; }
    public string? BotDisplayName { get; set; }
    public string? BotSystemName { get; set; }
    public long ChatsCount { get; set; }
    public long MessagesCount { get; set; }
    public decimal Credits { get; set; }
}
