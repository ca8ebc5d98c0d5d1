/*
 * Replaces a chat's metadata. It loads the chat, checks the caller's access against the chat's
 * stored owner when a user is authenticated, applies the metadata to the entity, saves it, and
 * then publishes the entity's domain events through the dispatcher held by BaseCommandHandler.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.UpdateChatMetadata;

internal class UpdateChatMetadataUseCase(IChatRepository chatRepository,
                                        IRequestDispatcher requestDispatcher,
                                        ILogger<UpdateChatMetadataUseCase> logger,
                                        ICurrentUser currentUser) : BaseCommandHandler(requestDispatcher, logger),
                                        IRequestHandler<UpdateChatMetadataRequest, CommandResult>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly ICurrentUser _currentUser = currentUser;

    public async Task<CommandResult> Handle(UpdateChatMetadataRequest request, CancellationToken cancellationToken)
    {
        var chat = await _chatRepository.GetByIdAsync(request.ChatId);
        // A missing chat ends the command with a ChatNotFound exception before any access check or
        // change.
        if (chat == null)
            throw AIChatBotExceptions.ChatNotFound(request.ChatId);

        // The owner comes from the stored chat, not from the request, so this check depends on the
        // load above.
        if (_currentUser.IsAuthenticated())
            EnsureUserHasAccess(chat.UserId, _currentUser, "Chats");

        chat.UpdateMetadata(request.Metadata);

        await _chatRepository.UpdateAsync(chat);
        // Events go out only after UpdateAsync returns; if the save throws, none are published.
        await PublishDomainEventsAsync(chat.GetDomainEvents(), cancellationToken);

        // The result carries the id of the updated chat.
        return CommandResult.Create(entityId: chat.Id);
    }
}
