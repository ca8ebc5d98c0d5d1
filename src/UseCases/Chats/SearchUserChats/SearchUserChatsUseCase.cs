/*
 * Handles SearchUserChatsRequest by asking the chat repository for the chats of the given user and
 * bot that match the term, then mapping them to GetChatDto with the AutoMapper instance held by
 * BaseQueryHandler.
 */
using AutoMapper;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.SearchUserChats;

internal class SearchUserChatsUseCase(IMapper mapper,
                        IChatRepository chatRepository,
                        ILogger<SearchUserChatsUseCase> logger,
                        ICurrentUser currentUser) : BaseQueryHandler(mapper, logger),
                        IRequestHandler<SearchUserChatsRequest, IEnumerable<GetChatDto>>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<IEnumerable<GetChatDto>> Handle(SearchUserChatsRequest request, CancellationToken cancellationToken)
    {
        // The access check runs only when a user is authenticated; with no authenticated user the
        // search goes ahead without it.
        if (_currentUser.IsAuthenticated())
            EnsureUserHasAccess(request.UserId, _currentUser, "Chats");

        var chats = await _chatRepository.SearchUserChats(request.UserId, request.BotId, request.Term);

        // Mapping to an IEnumerable keeps the result a sequence, so no matches give an empty
        // sequence rather than null.
        return _mapper.Map<IEnumerable<GetChatDto>>(chats);
    }
}
