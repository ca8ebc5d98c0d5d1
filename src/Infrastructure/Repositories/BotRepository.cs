/*
 * Queries the MongoDB Bots collection for lookups the generic aggregate repository lacks: bots by
 * embedding, display or system name, widget assignment and free credits. The collection passed to
 * the base constructor is also kept in _bots for these filters.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Infrastructure.Database;
using MongoDB.Driver;


namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;

internal class BotRepository
    : MongoDbBaseAggregateRepository<Bot>, IBotRepository
{
    private readonly IMongoCollection<Bot> _bots;

    public BotRepository(AIChatBotDbContext dbContext) : base(dbContext.Bots)
    {
        _bots = dbContext.Bots;
    }


    public async Task<IEnumerable<Bot>> GetBotsByEmbeddingId(string embeddingId)
    {
        return await _bots.Find(e => e.EmbeddingId == embeddingId).ToListAsync();
    }

    /// <summary>
    /// The name counts as unique when no bot has it, or when the first match is the bot being
    /// checked, so saving a bot under its own current name passes.
    /// </summary>
    public bool DisplayNameIsUnique(string botId, string name)
    {
        var res = _bots.Find(e => e.DisplayName == name).FirstOrDefault();

        return res == null || res.Id == botId;
    }
    public bool SystemNameIsUnique(string botId, string name)
    {
        var res = _bots.Find(e => e.SystemName == name).FirstOrDefault();

        return res == null || res.Id == botId;
    }

    public async Task<Bot?> GetBySystemName(string name)
    {
        return await _bots.Find(e => e.SystemName == name).FirstOrDefaultAsync();
    }

    public async Task<Bot?> GetWidgetBot()
    {
        return await _bots.Find(e => e.AccessControl.AssignedToWidget).FirstOrDefaultAsync();
    }

    /// <summary>
    /// True when no bot other than exceptBotId has AssignedToWidget set. Passing the edited bot's
    /// id lets that bot keep its own assignment.
    /// </summary>
    public bool NoBotIsAssignedToWidget(string exceptBotId)
    {
        return _bots.Find(e => e.AccessControl.AssignedToWidget && e.Id != exceptBotId).FirstOrDefault() == null;
    }

    public async Task<IEnumerable<Bot>> GetBotsWithFreeCredits()
    {
         return await _bots.Find(e => e.AccessControl.FreeCredits > 0).ToListAsync();
    }
}
