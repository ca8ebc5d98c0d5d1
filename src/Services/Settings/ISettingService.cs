/*
 * Reads and changes one user's settings for one bot: language, theme, and a chat-review flag that
 * is toggled rather than set to a given value.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Dtos.Settings;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Settings;

public interface ISettingService
{
    Task<Result<GetUserBotSettingDto>> Get(string userId, string botId);

    Task<Result<CommandResult>> UpdateLanguageSetting(string userId, string botId, string language);

    Task<Result<CommandResult>> UpdateThemeSetting(string userId, string botId, ApplicationTheme theme);

    Task<Result<CommandResult>> ToggleChatReviewSetting(string userId, string botId);
}
