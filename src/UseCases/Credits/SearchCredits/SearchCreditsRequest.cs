/*
 * Carries the inputs of a paged credit search: a term, an optional transaction type, page size and
 * number, sort order and an optional date window. It is answered with a SearchOutputDto of
 * GetCreditDto.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.SearchCredits;

internal class SearchCreditsRequest(
    string term,
    CreditTransactionType? transactionType,
    int recordsPerPage,
    int pageNumber,
    SortOrder sortOrder,
    DateTime? fromDateTime,
    DateTime? toDateTime,
    QueryOptions? options = null) : BaseQuery<SearchOutputDto<GetCreditDto>>(options)
{
    public string Term { get; } = term;
    /// <summary>
    /// Null means no transaction type filter is given; the handler passes it to the repository as
    /// it is.
    /// </summary>
    public CreditTransactionType? TransactionType { get; } = transactionType;
    public int RecordsPerPage { get; } = recordsPerPage;
    public int PageNumber { get; } = pageNumber;
    public SortOrder SortOrder { get; } = sortOrder;
    public DateTime? FromDateTime { get; } = fromDateTime;
    public DateTime? ToDateTime { get; } = toDateTime;
}
