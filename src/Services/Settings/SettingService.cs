/*
 * Forwards per-user, per-bot settings reads and changes to the request dispatcher. Get sends a
 * query for the user's bot settings DTO, and the three update methods send commands keyed by the
 * same userId and botId pair.
 */
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Settings;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.UseCases.Settings.GetSetting;
using SeldeLia.DevKit.AIChatBot.UseCases.Settings.UpdateLanguageSetting;
using SeldeLia.DevKit.AIChatBot.UseCases.Settings.UpdateThemeSetting;
using SeldeLia.DevKit.AIChatBot.UseCases.Settings.ToggleChatReviewSetting;

namespace SeldeLia.DevKit.AIChatBot.Services.Settings;

internal class SettingService : ApplicationService, ISettingService
{
    public SettingService(IRequestDispatcher requestDispatcher) : base(requestDispatcher)
    {
    }

    /// <summary>
    /// The dispatcher's task is returned directly rather than awaited, and the caller receives the
    /// same Result either way.
    /// </summary>
    public Task<Result<GetUserBotSettingDto>> Get(string userId, string botId)
    {
        return _requestDispatcher.SendQuery(new GetSettingRequest(userId, botId));
    }

    public Task<Result<CommandResult>> UpdateLanguageSetting(string userId, string botId, string language)
    {
        return _requestDispatcher.SendCommand(new UpdateLanguageSettingRequest(userId, botId, language));
    }

    public Task<Result<CommandResult>> UpdateThemeSetting(string userId, string botId, ApplicationTheme theme)
    {
        return _requestDispatcher.SendCommand(new UpdateThemeSettingRequest(userId, botId, theme));
    }

    /// <summary>
    /// No new value is sent; the command only names the user and bot, so its handler decides what
    /// the setting becomes.
    /// </summary>
    public async Task<Result<CommandResult>> ToggleChatReviewSetting(string userId, string botId)
    {
        return await _requestDispatcher.SendCommand(new ToggleChatReviewSettingRequest(userId, botId));
    }
}
