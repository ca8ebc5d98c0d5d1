/*
 * Extends the Chat aggregate repository with search, paging and count queries for chats and
 * messages. Most queries are scoped to a bot, and many also to a user. CountAsync takes the same
 * term, bot and date filters as SearchAsync, so the two can be paired to show a page of results
 * with its total.
 */
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Domain.Services;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

public interface IChatRepository : IBaseAggregateRepository<Chat>
{
    Task<IEnumerable<Chat>> SearchUserChats(string userId, string botId, string term);
    Task<long> CountByBotId(string botId);
    Task<long> CountAsync(string? term, string? botId, DateTime? fromDateTime, DateTime? toDateTime);
    Task<IEnumerable<Chat>> SearchAsync(
        string? term,
        string? botId,
        int pageNumber,
        int recordsPerPage,
        SortOrder sortOrder,
        DateTime? fromDateTime,
        DateTime? toDateTime);
    Task<long> UsersCount(string userId);
    /// <summary>
    /// The three rolling-window counts each combine chats and messages for one user on one bot,
    /// giving a single activity figure per minute, hour and day.
    /// </summary>
    Task<long> CountUserChatsAndMessagesInLastMinute(string userId, string botId);
    Task<long> CountUserChatsAndMessagesInLastHour(string userId, string botId);
    Task<long> CountUserChatsAndMessagesInLastDay(string userId, string botId);
    Task<long> GetUsersCountByBotId(string id);
    Task<long> GetChatsCountByBotId(string id);
    Task<long> GetMessagesCountByBotId(string id);
    Task<long> GetUserChatsCountByBotId(string userId, string botId);
    Task<long> GetUserMessagesCountByBotId(string userId, string botId);
    /// <summary>
    /// Both by-day methods take the same user, bot and date-range arguments and return counts keyed
    /// by DateTime.
    /// </summary>
    Task<Dictionary<DateTime, long>> GetChatsCountByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime);
    Task<Dictionary<DateTime, long>> GetMessagesCountByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime);
}
