/*
 * Returns a chat's messages only after three checks pass: the chat must exist, the caller must
 * pass an access check, and chat review must be allowed. A signed-in caller is checked through the
 * current user; otherwise the request's user id is checked against the chat owner. The messages
 * are then mapped straight from the loaded chat.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Application.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetMessages;

internal class GetMessagesUseCase(IMapper mapper,
    IChatRepository chatRepository,
    ILogger<GetMessagesUseCase> logger,
    ICurrentUser currentUser,
    ISettingRepository settingRepository) : BaseQueryHandler(mapper, logger),
    IRequestHandler<GetMessagesRequest, IEnumerable<GetMessageDto>>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly ISettingRepository _settingRepository = settingRepository;

    public async Task<IEnumerable<GetMessageDto>> Handle(GetMessagesRequest request, CancellationToken cancellationToken)
    {
        var chat = await _chatRepository.GetByIdAsync(request.ChatId);
        if (chat is null)
        {
            throw AIChatBotExceptions.ChatNotFound(request.ChatId);
        }

        if (_currentUser.IsAuthenticated())
        {
            EnsureUserHasAccess(chat.UserId, _currentUser, "Chats");
        }
        else
        {
            EnsureUserHasAccess(chat.UserId, request.UserId);
        }
        // The review check always uses the request's user id, even when the access check above
        // used the signed-in user.
        if(! await ChatReviewIsAllowed(chat.BotId, chat.UserId, request.UserId))
        {
            throw AIChatBotExceptions.ChatReviewIsNotAllowed();
        }
        return _mapper.Map<IEnumerable<GetMessageDto>>(chat.Messages);
    }

    /// <summary>
    /// The owner can always review their own chat. For anyone else, review is blocked only when the
    /// owner's settings for this bot explicitly set AllowChatReview to false. For example, owner
    /// "a", requester "b" and no stored settings gives null, which is not false, so review is
    /// allowed.
    /// </summary>
    private async Task<bool> ChatReviewIsAllowed(string botId, string chatOwnerUserId,string requestUserId)
    {
        return chatOwnerUserId == requestUserId || 
            (await _settingRepository.GetUserBotSettings(chatOwnerUserId, botId))?.AllowChatReview != false;
    }
}
