/*
 * Answers the single-chat query by loading the chat by id and throwing a not-found error when
 * there is none. For a signed-in caller it then checks access against the chat owner. It maps the
 * chat to a DTO and fills in the bot's display name and the owner's email with two more awaited
 * lookups after the chat is fetched.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChat;

internal class GetChatUseCase(IMapper mapper, IChatRepository chatRepository,
    ILogger<GetChatUseCase> logger,IBotRepository botRepository, 
    IUserAccessorService userAccessorService,ICurrentUser currentUser) : BaseQueryHandler(mapper, logger),
    IRequestHandler<GetChatRequest, GetChatDto>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IUserAccessorService _userAccessorService = userAccessorService;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<GetChatDto> Handle(GetChatRequest request, CancellationToken cancellationToken)
    {
        var chat = await _chatRepository.GetByIdAsync(request.Id);
        if (chat is null)
        {
            throw AIChatBotExceptions.ChatNotFound(request.Id);
        }

        // The access check runs only for an authenticated current user; an anonymous caller passes
        // straight through to the mapping.
        if(_currentUser.IsAuthenticated())
        {
            EnsureUserHasAccess(chat.UserId,_currentUser, "Chats");
        }

        var chatDto = _mapper.Map<GetChatDto>(chat);
        chatDto.BotDisplayName = await GetBotName(chat.BotId);
        chatDto.UserEmail = await _userAccessorService.GetEmailByUserIdIfExists(chat.UserId);
        return chatDto;
    }

    /// <summary>
    /// A missing bot gives an empty display name instead of an error, so a chat whose bot is gone
    /// still loads.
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
