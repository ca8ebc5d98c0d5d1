/*
 * Read model of one user's settings for one bot: theme, language and whether chat review is
 * allowed.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Settings;

public class GetUserBotSettingDto : GetEntityDto
{
    public string UserId { get; set; }
    public string BotId { get; set; }
    public ApplicationTheme Theme { get; set; }
    public string Language { get; set; }
    public bool AllowChatReview { get; set; }
}
