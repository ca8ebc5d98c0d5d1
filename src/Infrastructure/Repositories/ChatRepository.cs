/*
 * Serves chat aggregates from the MongoDB Chats collection: filtered and paged searches, plain
 * counts, message totals and per-day statistics. Search and count methods share GetFilter, which
 * ANDs optional bot, user and date conditions with a case-insensitive literal text match. Message
 * totals run BSON aggregation pipelines that take the size of each chat's Messages array and sum
 * them on the server. The minute, hour and day counters all call CountUserChatsAndMessages with a
 * window start taken from the current UTC time. The only state is the collection handle taken from
 * the context.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Domain.ValueObjects;
using SeldeLia.DevKit.Infrastructure.Database;
using MongoDB.Bson;
using MongoDB.Driver;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;

/// <summary>
/// The same collection from the context goes to the base aggregate repository and into _chats,
/// which every query here uses.
/// </summary>
internal class ChatRepository(AIChatBotDbContext dbContext)
    : MongoDbBaseAggregateRepository<Chat>(dbContext.Chats), IChatRepository
{
    private readonly IMongoCollection<Chat> _chats = dbContext.Chats;

    public Task<long> CountUserChatsAndMessagesInLastMinute(string userId, string botId)
    {
        // The window starts one minute before now in UTC; a call at 12:00:30 counts everything
        // from 11:59:30 on.
        return CountUserChatsAndMessages(userId, botId, DateTime.UtcNow.AddMinutes(-1));
    }

    public Task<long> CountUserChatsAndMessagesInLastHour(string userId, string botId)
    {
        return CountUserChatsAndMessages(userId, botId, DateTime.UtcNow.AddHours(-1));
    }

    public Task<long> CountUserChatsAndMessagesInLastDay(string userId, string botId)
    {
        return CountUserChatsAndMessages(userId, botId, DateTime.UtcNow.AddDays(-1));
    }

    public async Task<IEnumerable<Chat>> SearchUserChats(string userId, string botId, string? term)
    {
        // forceUserId makes the user condition apply even when userId is blank, and searchMessages
        // extends the term to message content; the date bounds are null, so there is no time
        // limit.
        FilterDefinition<Chat> filter = GetFilter(term, botId, userId, null, null, true, true);
        // Newest chats come first.
        SortDefinition<Chat> sortCondition = Builders<Chat>.Sort.Descending(u => u.CreationTime.DateTime);

        return await _chats.Find(filter).Sort(sortCondition).ToListAsync();
    }

    public async Task<long> CountAsync(string? term, string botId, DateTime? fromDateTime, DateTime? toDateTime)
    {
        // An empty userId without forceUserId adds no user condition, so this counts across all
        // users of the bot.
        FilterDefinition<Chat> filter = GetFilter(term, botId, "", fromDateTime, toDateTime);
        return await _chats.CountDocumentsAsync(filter);
    }

    public async Task<long> CountByBotId(string botId)
    {
        FilterDefinition<Chat> filter = Builders<Chat>.Filter.Eq(c => c.BotId, botId);
        return await _chats.CountDocumentsAsync(filter);
    }

    public async Task<IEnumerable<Chat>> SearchAsync(string? term, string botId, int pageNumber, int recordsPerPage, SortOrder sortOrder, DateTime? fromDateTime, DateTime? toDateTime)
    {
        FilterDefinition<Chat> filter = GetFilter(term, botId, "", fromDateTime, toDateTime);
        SortDefinition<Chat> sortCondition = sortOrder == SortOrder.Descending
            ? Builders<Chat>.Sort.Descending(u => u.CreationTime.DateTime)
            : Builders<Chat>.Sort.Ascending(u => u.CreationTime.DateTime);

        // Pages start at 1: page 3 with 20 per page skips 40 and returns records 41 to 60.
        int recordsToSkip = recordsPerPage * (pageNumber - 1);
        return await _chats.Find(filter)
            .Sort(sortCondition)
            .Skip(recordsToSkip)
            .Limit(recordsPerPage)
            .ToListAsync();
    }

    public async Task<long> UsersCount(string userId)
    {
        // This counts chat documents that have this UserId, not distinct users.
        FilterDefinition<Chat> filter = Builders<Chat>.Filter.Eq(c => c.UserId, userId);
        return await _chats.CountDocumentsAsync(filter);
    }

    public async Task<long> GetUsersCountByBotId(string id)
    {
        FilterDefinition<Chat> filter = Builders<Chat>.Filter.Eq(c => c.BotId, id);
        // Distinct UserId values among the bot's chats are loaded into a list, and its length is
        // the count.
        return (await (await _chats.DistinctAsync<string>("UserId", filter)).ToListAsync()).Count;
    }

    public async Task<long> GetChatsCountByBotId(string id)
    {
        FilterDefinition<Chat> filter = Builders<Chat>.Filter.Eq(c => c.BotId, id);
        return await _chats.CountDocumentsAsync(filter);
    }

    public async Task<long> GetMessagesCountByBotId(string id)
    {
        // Three stages: keep the bot's chats, reduce each to the length of its Messages array,
        // then group everything into one document with the sum; chats with 2, 5 and 0 messages
        // give TotalMessages 7.
        BsonDocument[] pipeline =
        [
            new BsonDocument("$match", new BsonDocument("BotId", id)),
            new BsonDocument("$project", new BsonDocument("MessageCount", new BsonDocument("$size", "$Messages"))),
            new BsonDocument("$group", new BsonDocument
            {
                { "_id", BsonNull.Value },
                { "TotalMessages", new BsonDocument("$sum", "$MessageCount") }
            })
        ];

        BsonDocument? result = await (await _chats.AggregateAsync<BsonDocument>(pipeline)).FirstOrDefaultAsync();
        // When no chat matches, $group emits no document, so the result is null and the total is
        // zero.
        if (result == null || !result.Contains("TotalMessages"))
        {
            return 0;
        }

        BsonValue totalMessagesValue = result["TotalMessages"];
        // $sum yields an int32 when the total fits and an int64 otherwise, so both are read
        // directly; any other numeric type is converted.
        return totalMessagesValue.IsInt32 ? totalMessagesValue.AsInt32 : totalMessagesValue.IsInt64 ? totalMessagesValue.AsInt64 : totalMessagesValue.ToInt64();
    }

    public async Task<long> GetUserChatsCountByBotId(string userId, string botId)
    {
        // Filter by BotId and UserId (equivalent to WHERE BotId=@BotId AND UserId=@UserId in SQL)
        FilterDefinition<Chat> filter = Builders<Chat>.Filter.And(
            Builders<Chat>.Filter.Eq(c => c.UserId, userId),
            Builders<Chat>.Filter.Eq(c => c.BotId, botId));

        // Get the total count of chats (equivalent to COUNT(Id))
        return await _chats.CountDocumentsAsync(filter);
    }

    public async Task<long> GetUserMessagesCountByBotId(string userId, string botId)
    {
        // Pipeline to filter by BotId and UserId, and calculate total message count
        BsonDocument[] pipeline =
        [
            new BsonDocument("$match", new BsonDocument // Equivalent to WHERE BotId=@BotId AND UserId=@UserId
                {
                    { "BotId", botId },
                    { "UserId", userId }
                }),
            new BsonDocument("$project", new BsonDocument("MessageCount", new BsonDocument("$size", "$Messages"))), // Count messages in the "Messages" array
            new BsonDocument("$group", new BsonDocument
            {
                { "_id", BsonNull.Value }, // Group all together
                { "TotalMessages", new BsonDocument("$sum", "$MessageCount") } // Sum up the message count
            })
        ];

        // As above, an empty match produces no group document and the method returns zero.
        BsonDocument? result = await (await _chats.AggregateAsync<BsonDocument>(pipeline)).FirstOrDefaultAsync();
        if (result == null || !result.Contains("TotalMessages"))
        {
            return 0;
        }

        BsonValue totalMessagesValue = result["TotalMessages"];

        return totalMessagesValue.IsInt32 ? totalMessagesValue.AsInt32 : totalMessagesValue.IsInt64 ? totalMessagesValue.AsInt64 : totalMessagesValue.ToInt64();
    }

    public async Task<Dictionary<DateTime, long>> GetChatsCountByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime)
    {
        // Stored times are compared in UTC, so inputs are converted first; an Unspecified kind is
        // treated as local time by ToUniversalTime.
        DateTime fromDateTimeUtc = fromDateTime.ToUniversalTime();
        DateTime toDateTimeUtc = toDateTime.ToUniversalTime();

        FilterDefinitionBuilder<Chat> filterBuilder = Builders<Chat>.Filter;
        List<FilterDefinition<Chat>> filters = [];

        // A blank userId or botId drops that condition instead of matching empty values.
        if (!userId.IsNullOrEmptyOrWhiteSpace()) filters.Add(filterBuilder.Eq(c => c.UserId, userId));
        if (!botId.IsNullOrEmptyOrWhiteSpace()) filters.Add(filterBuilder.Eq(c => c.BotId, botId));

        // Both bounds are inclusive on the chat's creation time.
        filters.Add(filterBuilder.Gte(c => c.CreationTime.DateTime, fromDateTimeUtc));
        filters.Add(filterBuilder.Lte(c => c.CreationTime.DateTime, toDateTimeUtc));

        FilterDefinition<Chat> combinedFilter = filterBuilder.And(filters);

        // Chats are grouped by the year, month and day of CreationTime, counted, and sorted by
        // date; each key is midnight of that day with an Unspecified kind.
        var stats = await _chats.Aggregate()
            .Match(combinedFilter)
            .Group(c => new { c.CreationTime.Year, c.CreationTime.Month, c.CreationTime.Day },
                   g => new { Date = new DateTime(g.Key.Year, g.Key.Month, g.Key.Day), Count = g.LongCount() })
            .SortBy(g => g.Date)
            .ToListAsync();

        return stats.ToDictionary(r => r.Date, r => r.Count);
    }

    public async Task<Dictionary<DateTime, long>> GetMessagesCountByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime)
    {
        DateTime fromDateTimeUtc = fromDateTime.ToUniversalTime();
        DateTime toDateTimeUtc = toDateTime.ToUniversalTime();

        // Chat-level conditions go in a first $match so only relevant chats get unwound.
        BsonDocument match = new();
        if (!userId.IsNullOrEmptyOrWhiteSpace()) match.Add("UserId", userId);
        if (!botId.IsNullOrEmptyOrWhiteSpace()) match.Add("BotId", botId);

        List<BsonDocument> pipeline = [];
        if (match.ElementCount > 0) pipeline.Add(new BsonDocument("$match", match));
        // $unwind emits one document per message, so the following stages filter and group
        // individual messages by their own times, not the chat's.
        pipeline.Add(new BsonDocument("$unwind", "$Messages"));

        pipeline.Add(new BsonDocument("$match",
            new BsonDocument("Messages.CreationTime.DateTime",
                new BsonDocument { { "$gte", fromDateTimeUtc }, { "$lte", toDateTimeUtc } })));

        // Each message is grouped by the calendar day of its creation time, and count adds 1 per
        // message; a chat with three messages on one day and one on the next yields entries of 3
        // and 1.
        pipeline.Add(new BsonDocument("$group", new BsonDocument
        {
            { "_id", new BsonDocument
                {
                    { "year", new BsonDocument("$year", "$Messages.CreationTime.DateTime") },
                    { "month", new BsonDocument("$month", "$Messages.CreationTime.DateTime") },
                    { "day", new BsonDocument("$dayOfMonth", "$Messages.CreationTime.DateTime") }
                }
            },
            { "count", new BsonDocument("$sum", 1) }
        }));

        // Sorting on the compound _id orders by year, then month, then day, so entries are added
        // to the dictionary in date order.
        pipeline.Add(new BsonDocument("$sort", new BsonDocument("_id", 1)));

        List<BsonDocument> results = await (await _chats.AggregateAsync<BsonDocument>(pipeline)).ToListAsync();

        Dictionary<DateTime, long> dailyCounts = [];
        foreach (BsonDocument result in results)
        {
            BsonDocument id = result["_id"].AsBsonDocument;
            int year = id["year"].AsInt32;
            int month = id["month"].AsInt32;
            int day = id["day"].AsInt32;
            // ToInt64 accepts the count whether the server returned int32 or int64.
            long count = result["count"].ToInt64();

            DateTime dateKey = new(year, month, day);
            // Each group _id is a distinct day, so no key is written twice.
            dailyCounts[dateKey] = count;
        }

        return dailyCounts;
    }

    /// <summary>
    /// Every supplied condition is ANDed; when none apply, the empty filter matches all chats.
    /// </summary>
    private FilterDefinition<Chat> GetFilter(string? term, string botId, string userId, DateTime? fromDateTime, DateTime? toDateTime, bool searchMessages = false, bool forceUserId = false)
    {
        FilterDefinitionBuilder<Chat> builder = Builders<Chat>.Filter;
        List<FilterDefinition<Chat>> filters = [];

        if (!botId.IsNullOrEmptyOrWhiteSpace()) filters.Add(builder.Eq(c => c.BotId, botId));
        // With forceUserId the equality on userId is added even for a blank value, which then
        // matches only chats with that same blank UserId.
        if (forceUserId || !userId.IsNullOrEmptyOrWhiteSpace()) filters.Add(builder.Eq(c => c.UserId, userId));

        if (fromDateTime != null) filters.Add(builder.Gte(t => t.CreationTime.DateTime, fromDateTime.Value.ToUniversalTime()));
        if (toDateTime != null) filters.Add(builder.Lte(t => t.CreationTime.DateTime, toDateTime.Value.ToUniversalTime()));

        // A null or empty term adds no text condition; a whitespace term is still searched.
        if (!string.IsNullOrEmpty(term))
        {
            // Escaping makes the term match literally, so "a.b" matches "a.b" but not "axb"; the
            // "i" option below makes every match case-insensitive.
            string pattern = Regex.Escape(term);

            // $objectToArray turns Metadata into key/value pairs, $filter keeps pairs whose value
            // matches the pattern, and the chat qualifies when any remain; with Metadata {source:
            // "web"} the term "WE" matches.
            BsonDocument exprDocument = new("$expr", new BsonDocument("$gt", new BsonArray
            {
                new BsonDocument("$size", new BsonDocument("$filter", new BsonDocument
                {
                    { "input", new BsonDocument("$objectToArray", "$Metadata") },
                    { "as", "item" },
                    { "cond", new BsonDocument("$regexMatch", new BsonDocument
                        {
                            { "input", "$$item.v" },
                            { "regex", pattern },
                            { "options", "i" }
                        })
                    }
                })),
                0
            }));

            // The term matches when it occurs in Preview, BotId, UserId or any Metadata value.
            FilterDefinition<Chat> expressionFilter = builder.Or
            (
                builder.Regex(u => u.Preview, new BsonRegularExpression(pattern, "i")),
                builder.Regex(u => u.BotId, new BsonRegularExpression(pattern, "i")),
                builder.Regex(u => u.UserId, new BsonRegularExpression(pattern, "i")),
                new BsonDocumentFilterDefinition<Chat>(exprDocument)
            );

            // Only SearchUserChats passes searchMessages, so other searches never look inside
            // messages.
            if (!searchMessages)
            {
                // Add filter for Preview if not searching messages
                filters.Add(expressionFilter);
            }
            else
            {
                // Add filter for searching messages in addition to Preview
                FilterDefinition<Message> messageFilter = Builders<Message>.Filter.Regex(m => m.Content, new BsonRegularExpression(pattern, "i"));
                // ElemMatch needs at least one message whose Content matches the pattern.
                FilterDefinition<Chat> chatMessagesFilter = builder.ElemMatch(u => u.Messages, messageFilter);
                filters.Add(builder.Or(expressionFilter, chatMessagesFilter));
            }
        }

        return filters.Count > 0 ? builder.And(filters) : builder.Empty;
    }

    // Helper method to reduce code duplication
    private async Task<long> CountUserChatsAndMessages(string userId, string botId, DateTime fromTime)
    {
        // Count chat documents since fromTime
        FilterDefinition<Chat> chatFilter = Builders<Chat>.Filter.Eq(c => c.UserId, userId) &
                                            Builders<Chat>.Filter.Eq(c => c.BotId, botId) &
                                            Builders<Chat>.Filter.Gte(c => c.CreationTime.DateTime, fromTime);
        // Each chat created inside the window counts once.
        long chatsCount = await _chats.CountDocumentsAsync(chatFilter);

        // ElemMatch requires the time and the User sender to hold on the same message, so only
        // chats with a recent user message are loaded.
        FilterDefinition<Chat> filter = Builders<Chat>.Filter.Eq(c => c.UserId, userId) &
                                        Builders<Chat>.Filter.Eq(c => c.BotId, botId) &
                                        Builders<Chat>.Filter.ElemMatch(c => c.Messages,
                                            Builders<Message>.Filter.And(
                                                Builders<Message>.Filter.Gte(m => m.CreationTime.DateTime, fromTime),
                                                Builders<Message>.Filter.Eq(m => m.Sender, MessageSender.User)
                                            )
                                        );

        // Whole chats are loaded, including their older and bot messages, so counting must be
        // repeated per message below.
        IEnumerable<Chat> result = await _chats.Find(filter).ToListAsync();

        // Only user messages inside the window count; a chat with user messages 30 seconds and 2
        // hours ago plus a bot reply adds 1 for the minute window. A new chat with its first user
        // message in the window adds 2 to the total.
        int messagesCount = result.Sum(chat => chat.Messages.Count(m => m.CreationTime.DateTime >= fromTime && m.Sender == MessageSender.User));


        // Combine the results (sum of chatsCount + messagesCount)
        return chatsCount + messagesCount;
    }
}
