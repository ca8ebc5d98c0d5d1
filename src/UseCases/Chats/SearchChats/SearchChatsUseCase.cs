using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Contracts.Services;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.SearchChats;

internal class SearchChatsUseCase(IMapper mapper,
    IChatRepository chatRepository,
    ILogger<SearchChatsUseCase> logger,
    IUserAccessorService userAccessorService,
    IBotRepository botRepository) : BaseQueryHandler(mapper, logger),
    IRequestHandler<SearchChatsRequest, SearchOutputDto<GetChatDto>>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IUserAccessorService _userAccessorService = userAccessorService;

    public async Task<SearchOutputDto<GetChatDto>> Handle(SearchChatsRequest request, CancellationToken cancellationToken)
    {

        // The same resolved term feeds both the page query and the count, so the total matches the
        // filtered items.
        var term = await ReplaceSearchedUserEmailWithUserId(request.Term);

        var chats = await _chatRepository.SearchAsync(term, request.BotId, request.PageNumber, request.RecordsPerPage,
            request.SortOrder, request.FromDateTime, request.ToDateTime);

        // Ignores paging and sort order; it is the total across all pages.
        var totalRecords = await _chatRepository.CountAsync(term, request.BotId, request.FromDateTime, request.ToDateTime);

        var chatsdto = _mapper.Map<IEnumerable<GetChatDto>>(chats);
        // Each chat on the page costs a bot lookup and an email lookup, run one after another.
        foreach (var dto in chatsdto)
        {
            dto.BotDisplayName = await GetBotName(dto.BotId);
            dto.UserEmail = await _userAccessorService.GetEmailByUserIdIfExists(dto.UserId);
        }
        return new SearchOutputDto<GetChatDto>
        {
            TotalRecords = totalRecords,
            Items = chatsdto
        };
    }

    /// <summary>
    /// In socioty aspect if admin wants to search by email, we should first try to convert it to userid
    /// to make it search a bit faster, and can search by userid, Not all DB engines support regexp 
    /// </summary>
    /// <param name="term">user entered text</param>
    /// <returns>if term is an email so convert it to userId otherwise returns same text </returns>
    private async Task<string> ReplaceSearchedUserEmailWithUserId(string term)
    {
        // A null, empty or whitespace term becomes an empty string.
        if (term.IsNullOrEmptyOrWhiteSpace())
        {
            return string.Empty;
        }

        // Trimmed before the email check so surrounding spaces do not stop a match.
        term = term.Trim();
        if (InputValidator.IsValidEmail(term))
        {
            var userId = await _userAccessorService.GetUserIdByEmailIfExists(term);

            // An email with no matching user stays as typed, so the search runs on the email text.
            if (!userId.IsNullOrEmptyOrWhiteSpace())
            {
                term = userId;
            }
        }

        return term;
    }

    /// <summary>
    /// A missing bot gives an empty display name instead of failing the search.
    /// </summary>
    private async Task<string> GetBotName(string botId)
    {
        var bot = await _botRepository.GetByIdAsync(botId);
        if (bot is null)
        {
            return string.Empty;
        }

        return bot.DisplayName;
    }
}
