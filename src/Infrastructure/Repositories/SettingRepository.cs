/*
 * Reads the setting stored for one user and one bot from the UserBotSettings collection, adding
 * this lookup to the generic aggregate repository built on that same collection.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.Infrastructure.Database;
using MongoDB.Driver;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;

/// <summary>
/// Repository composed with Setting default repository methods.
/// </summary>
internal class SettingRepository : MongoDbBaseAggregateRepository<Setting>, ISettingRepository
{
    #region Dependencies

    private readonly IMongoCollection<Setting> _settings;

    #endregion

    #region CTor
    public SettingRepository(AIChatBotDbContext dbContext) : base(dbContext.UserBotSettings)
    {
        //Dependencies
        _settings = dbContext.UserBotSettings;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Both UserId and BotId must match; this gives null when nothing matches, and when several
    /// match it gives the first found, with no sort applied.
    /// </summary>
    public async Task<Setting> GetUserBotSettings(string userId, string botId) => await _settings
        .Find(Builders<Setting>.Filter.And(
            Builders<Setting>.Filter.Eq(x => x.UserId, userId),
            Builders<Setting>.Filter.Eq(x => x.BotId, botId)
        )).FirstOrDefaultAsync();

    #endregion
}
