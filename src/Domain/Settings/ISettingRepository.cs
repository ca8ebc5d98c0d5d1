/*
 * Extends the setting repository with a lookup by user and bot that may return null.
 */
using SeldeLia.DevKit.Domain.Services;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

public interface ISettingRepository : IBaseAggregateRepository<Setting>
{
    Task<Setting?> GetUserBotSettings(string userId, string botId);
}
