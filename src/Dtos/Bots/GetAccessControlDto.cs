/*
 * Read model of a bot's access settings: debug and widget flags, authentication and credit
 * requirements, free credits, status, input-token limit and per-day, per-hour and per-minute
 * request limits. UpdateBotAccessControlDto carries the same fields for writes.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public record GetAccessControlDto
{
    public bool DebugeMode { get; set; }
    public bool RequiresAuthentication { get; set; }
    public bool RequiresCredit { get; set; }
    public int FreeCredits { get; set; }
    public BotAccessStatus Status { get; set; }
    public int? MaxInputTokens { get; set; }
    public int MaxRequestsPerDay { get; set; }
    public int MaxRequestsPerHour { get; set; }
    public int MaxRequestsPerMinute { get; set; }
    public bool AssignedToWidget { get; set; }
}
