/*
 * Filter for chat insights by an optional user and bot over a date range.
 */
namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class SearchChatInsightInputDto
{
    public SearchChatInsightInputDto()
    {
        // The default range runs in local time from midnight ten days back to the last tick of
        // today. For example, on day 15 it covers day 5 at 00:00 through day 15 at
        // 23:59:59.9999999.
        var today = DateTime.Today;
        FromDateTime = today.AddDays(-10);
        ToDateTime = today.AddDays(+1).AddTicks(-1);
    }

    public string? UserId { get; set; }
    public string? BotId { get; set; }
    public DateTime FromDateTime { get; set; }
    public DateTime ToDateTime { get; set; }
}
