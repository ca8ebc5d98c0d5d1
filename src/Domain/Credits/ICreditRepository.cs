using SeldeLia.DevKit.Domain.Services;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public interface ICreditRepository : IBaseAggregateRepository<Credit>
{
    /// <summary>
    /// Pages are numbered by pageNumber with recordsPerPage items each; null filters and dates
    /// leave that criterion unapplied.
    /// </summary>
    Task<IEnumerable<Credit>> SearchAsync(string term, CreditTransactionType? transactionType, int pageNumber, int recordsPerPage, SortOrder sortOrder, DateTime? fromDateTime, DateTime? toDateTime);

    /// <summary>
    /// Takes the same filters as SearchAsync, without paging, so the count can be used for its
    /// total.
    /// </summary>
    Task<long> CountAsync(string term, CreditTransactionType? transactionType, DateTime? fromDateTime, DateTime? toDateTime);

    Task<decimal> GetUserCreditsAmount(string userId);

    /// <summary>
    /// The user's balance by bot id, purchases and free grants under the empty id. Each usage is covered
    /// by the credits valid when it was recorded, those that expire first, first; what an expired purchase
    /// has left then no longer counts, and usage that nothing covered still does.
    /// </summary>
    Task<Dictionary<string, decimal>> GetUserCreditsByBot(string userId);

    Task<Credit?> GetByMessageId(string id);

    Task<bool> FreeCreditsIsAlreadyGranted(string userId, string botId);

    /// <summary>
    /// Keys are days and values are counts of credit records in the given range.
    /// </summary>
    Task<Dictionary<DateTime, long>> GetCreditUsageCountByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime);

    Task<Dictionary<DateTime, decimal>> GetCreditUsageSumByDay(string userId, string botId, DateTime fromDateTime, DateTime toDateTime);
}
