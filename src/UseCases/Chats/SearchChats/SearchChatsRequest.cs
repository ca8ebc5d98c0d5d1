/*
 * Carries the inputs of a paged chat search: a free-text term, an optional bot id, page size and
 * number, sort order and an optional date window. It is a query answered with a SearchOutputDto of
 * GetChatDto items, and the optional QueryOptions go to the BaseQuery constructor. Every value is
 * read-only after construction.
 */
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.SearchChats;

internal class SearchChatsRequest(
                                string term,
                                string? botId,
                                int recordsPerPage,
                                int pageNumber,
                                SortOrder sortOrder,
                                DateTime? fromDateTime,
                                DateTime? toDateTime,
                                QueryOptions? options = null) : BaseQuery<SearchOutputDto<GetChatDto>>(options)
{
    public string Term { get; } = term;
    public string? BotId { get; } = botId;
    public int RecordsPerPage { get; } = recordsPerPage;
    public int PageNumber { get; } = pageNumber;
    public SortOrder SortOrder { get; } = sortOrder;
    public DateTime? FromDateTime { get; } = fromDateTime;
    public DateTime? ToDateTime { get; } = toDateTime;
}
