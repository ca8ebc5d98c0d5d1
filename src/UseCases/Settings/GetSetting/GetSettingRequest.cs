/*
 * Query asking for one user's settings for one bot, returning a GetUserBotSettingDto; optional
 * query options pass through to the base query.
 */
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Settings;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.GetSetting;

internal class GetSettingRequest(string userId, string botId, QueryOptions? options = null) : BaseQuery<GetUserBotSettingDto>(options)
{
    public string UserId { get; set; } = userId;
    public string BotId { get; set; } = botId;
}
