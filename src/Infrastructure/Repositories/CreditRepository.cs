/*
 * Reads the credit ledger from the MongoDB Credits collection. Paged searches and counts share one
 * filter builder, balances are recomputed in memory from all of a user's records, and usage
 * records are grouped into per-day counts and sums. The balance replays the user's records oldest
 * first, so each usage draws down the purchases and grants still valid at its time. It then
 * removes whatever stayed unspent on credits that have expired by now. None of these methods
 * writes to the collection.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.Infrastructure.Database;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Text.RegularExpressions;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;

/// <summary>
/// The credit ledger: searches, a user's balance and the per-day usage figures.
/// </summary>
internal class CreditRepository(AIChatBotDbContext dbContext)
    : MongoDbBaseAggregateRepository<Credit>(dbContext.Credits), ICreditRepository
{
    /// <summary>
    /// The same collection the base repository is given; the queries below use it directly through
    /// the driver.
    /// </summary>
    private readonly IMongoCollection<Credit> _credits = dbContext.Credits;

    /// <summary>
    /// Example: pageNumber 3 with 20 records per page skips 40 records and returns records 41 to 60
    /// of the sorted result.
    /// </summary>
    public async Task<IEnumerable<Credit>> SearchAsync(string term, CreditTransactionType? transactionType, int pageNumber, int recordsPerPage, SortOrder sortOrder, DateTime? fromDateTime, DateTime? toDateTime)
    {
        // Sorts on the creation time's DateTime member, the same field the date filters compare.
        var sort = sortOrder == SortOrder.Descending
            ? Builders<Credit>.Sort.Descending(c => c.CreationTime.DateTime)
            : Builders<Credit>.Sort.Ascending(c => c.CreationTime.DateTime);

        // pageNumber is 1-based, as in the chat search.
        return await _credits.Find(GetFilter(term, transactionType, fromDateTime, toDateTime))
            .Sort(sort)
            .Skip(recordsPerPage * (pageNumber - 1))
            .Limit(recordsPerPage)
            .ToListAsync();
    }

    /// <summary>
    /// Uses the same filter as SearchAsync, so the count matches the total a paged search walks
    /// through.
    /// </summary>
    public async Task<long> CountAsync(string term, CreditTransactionType? transactionType, DateTime? fromDateTime, DateTime? toDateTime)
        => await _credits.CountDocumentsAsync(GetFilter(term, transactionType, fromDateTime, toDateTime));

    /// <summary>
    /// Purchases and free grants add, usages subtract; what expired purchases had left unspent does not count.
    /// </summary>
    public async Task<decimal> GetUserCreditsAmount(string userId)
        => (await GetUserCreditsByBot(userId)).Values.Sum();

    /// <summary>
    /// Returns the net amount per bot id; records without a bot id go under the empty-string key,
    /// which also absorbs expired unspent credit. Example: a grant of 10 expiring yesterday, a
    /// purchase of 50 with no expiry, and a usage of 15 recorded before the grant expired. The
    /// usage spends 10 from the grant, which expires first, and 5 from the purchase, so nothing
    /// expired is left and the net is 10 + 50 - 15 = 45.
    /// </summary>
    public async Task<Dictionary<string, decimal>> GetUserCreditsByBot(string userId)
    {
        // Loads all of the user's records and orders them in memory by creation time, so a usage
        // only spends credits recorded before it.
        var credits = (await _credits.Find(c => c.UserId == userId).ToListAsync()).OrderBy(c => c.CreationTime.DateTime).ToList();

        // Each usage spends, in the order of their expiry, the purchases and grants valid when it was recorded.
        var unspent = new Dictionary<Credit, decimal>();
        foreach (var credit in credits)
        {
            // Every type other than usage counts as a credit that adds its amount.
            if (credit.TransactionType != CreditTransactionType.Usage)
            {
                unspent[credit] = credit.Amount;
                continue;
            }

            // What valid credits cannot cover is left uncovered, yet the full usage still counts
            // in the net sum below.
            var uncovered = credit.Amount;
            // Credits with no expiry sort last through DateTime.MaxValue. ToList takes the keys
            // first, so the values can be changed while looping.
            foreach (var cover in unspent.Keys.Where(c => IsValidAt(c, credit.CreationTime.DateTime)).OrderBy(c => c.Purchase.ExpireDateTime?.DateTime ?? DateTime.MaxValue).ToList())
            {
                // Takes no more than the cover has left, so a cover already at zero spends
                // nothing.
                var spent = Math.Min(uncovered, unspent[cover]);
                unspent[cover] -= spent;
                uncovered -= spent;
            }
        }

        // Net per bot over all records, with usages negated; a null bot id joins the empty-string
        // group.
        var byBot = credits.GroupBy(c => c.BotId ?? string.Empty)
            .ToDictionary(g => g.Key, g => g.Sum(c => c.TransactionType == CreditTransactionType.Usage ? -c.Amount : c.Amount));
        // Sums the unspent amounts of credits whose expiry is already past; they come off the
        // empty-string entry whatever bot they were for.
        var expired = unspent.Where(u => !IsValidAt(u.Key, DateTime.UtcNow)).Sum(u => u.Value);
        if (expired > 0)
            byBot[string.Empty] -= expired;

        return byBot;
    }

    /// <summary>
    /// A credit with no expiry is always valid; otherwise the expiry must be strictly later, so at
    /// the exact expiry instant the credit no longer counts.
    /// </summary>
    private static bool IsValidAt(Credit credit, DateTime utc)
        => credit.Purchase.ExpireDateTime is null || credit.Purchase.ExpireDateTime.DateTime > utc;

    /// <summary>
    /// Returns the first record whose usage points at the message, or null when none does.
    /// </summary>
    public async Task<Credit?> GetByMessageId(string id)
        => await _credits.Find(c => c.Usage.MessageId == id).FirstOrDefaultAsync();

    /// <summary>
    /// A blank bot id looks for a grant of any bot.
    /// </summary>
    public async Task<bool> FreeCreditsIsAlreadyGranted(string userId, string botId)
    {
        var builder = Builders<Credit>.Filter;
        var filter = builder.Eq(c => c.UserId, userId) & builder.Eq(c => c.TransactionType, CreditTransactionType.GrantFree);
        if (!botId.IsNullOrEmptyOrWhiteSpace())
            filter &= builder.Eq(c => c.BotId, botId);

        // Any GrantFree record of the user that matches is enough; AnyAsync stops at the first
        // one.
        return await _credits.Find(filter).AnyAsync();
    }

    /// <summary>
    /// Days are the UTC date of each record's creation time, returned with Unspecified kind; days
    /// without usage have no key.
    /// </summary>
    public async Task<Dictionary<DateTime, long>> GetCreditUsageCountByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime)
        => (await GetUsages(userId, botId, fromDateTime, toDateTime))
            .GroupBy(c => c.CreationTime.DateTime.Date)
            .ToDictionary(g => DateTime.SpecifyKind(g.Key, DateTimeKind.Unspecified), g => g.LongCount());

    /// <summary>
    /// Sums the usage amounts per day, keyed the same way as the count.
    /// </summary>
    public async Task<Dictionary<DateTime, decimal>> GetCreditUsageSumByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime)
        => (await GetUsages(userId, botId, fromDateTime, toDateTime))
            .GroupBy(c => c.CreationTime.DateTime.Date)
            .ToDictionary(g => DateTime.SpecifyKind(g.Key, DateTimeKind.Unspecified), g => g.Sum(c => c.Amount));

    /// <summary>
    /// Usage records in the range, of the user and the bot when they are given; days are UTC days.
    /// </summary>
    private async Task<List<Credit>> GetUsages(string userId, string botId, DateTime fromDateTime, DateTime toDateTime)
    {
        var builder = Builders<Credit>.Filter;
        // Both ends are inclusive and converted to UTC first. A value already marked UTC is kept,
        // while ToUniversalTime treats an Unspecified one as local time.
        var filter = builder.Eq(c => c.TransactionType, CreditTransactionType.Usage)
                     & builder.Gte(c => c.CreationTime.DateTime, fromDateTime.ToUniversalTime())
                     & builder.Lte(c => c.CreationTime.DateTime, toDateTime.ToUniversalTime());
        // A blank user or bot id leaves that side unfiltered, so with both blank every usage in
        // the range is returned.
        if (!userId.IsNullOrEmptyOrWhiteSpace()) filter &= builder.Eq(c => c.UserId, userId);
        if (!botId.IsNullOrEmptyOrWhiteSpace()) filter &= builder.Eq(c => c.BotId, botId);

        return await _credits.Find(filter).ToListAsync();
    }

    /// <summary>
    /// The term matches, case-insensitively and as literal text, the user, the bot, the plan, the
    /// subscription, the order or the chat of a record.
    /// </summary>
    private static FilterDefinition<Credit> GetFilter(string term, CreditTransactionType? transactionType, DateTime? fromDateTime, DateTime? toDateTime)
    {
        var builder = Builders<Credit>.Filter;
        List<FilterDefinition<Credit>> filters = [];

        // Each given criterion is ANDed with the others; a null one adds nothing.
        if (transactionType is not null) filters.Add(builder.Eq(c => c.TransactionType, transactionType.Value));
        if (fromDateTime is not null) filters.Add(builder.Gte(c => c.CreationTime.DateTime, fromDateTime.Value.ToUniversalTime()));
        if (toDateTime is not null) filters.Add(builder.Lte(c => c.CreationTime.DateTime, toDateTime.Value.ToUniversalTime()));

        if (!term.IsNullOrEmptyOrWhiteSpace())
        {
            // Regex.Escape makes the trimmed term match literally; for example, "a.b" matches only
            // a real dot, not any character.
            var pattern = new BsonRegularExpression(Regex.Escape(term.Trim()), "i");
            filters.Add(builder.Or(
                builder.Regex(c => c.UserId, pattern),
                builder.Regex(c => c.BotId, pattern),
                builder.Regex(c => c.Purchase.PlanId, pattern),
                builder.Regex(c => c.Purchase.SubscriptionId, pattern),
                builder.Regex(c => c.Purchase.OrderId, pattern),
                builder.Regex(c => c.Usage.ChatId, pattern)));
        }

        // With no criteria, the empty filter matches every record.
        return filters.Count > 0 ? builder.And(filters) : builder.Empty;
    }
}
