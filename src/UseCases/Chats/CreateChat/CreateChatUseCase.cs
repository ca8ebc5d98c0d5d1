/*
 * Creates a chat from the request's bot, user, first message content, authentication state and
 * metadata, stores it through the chat repository, publishes the domain events the new chat
 * raised, and returns a result carrying the chat's Id.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.CreateChat
{
    /// <summary>
    /// Represents a use case for creating a chat.
    /// </summary>
    internal class CreateChatUseCase : BaseCommandHandler, IRequestHandler<CreateChatRequest, CommandResult>
    {
        private readonly IChatRepository _chatRepository;

        public CreateChatUseCase(IChatRepository chatRepository, IRequestDispatcher requestDispatcher,
            ILogger<CreateChatUseCase> logger) : base(requestDispatcher, logger)
        {
            _chatRepository = chatRepository;
        }

        public async Task<CommandResult> Handle(CreateChatRequest request, CancellationToken cancellationToken)
        {
            var chat = Chat.Create(request.BotId, request.UserId, request.FirstMessageContent, request.AuthenticationState, request.Metadata);
            await _chatRepository.AddAsync(chat);
            // Publishing runs only after AddAsync completes, so a storage exception stops the
            // handler before any events go out.
            await PublishDomainEventsAsync(chat.GetDomainEvents());

            return CommandResult.Create("", chat.Id);
        }

    }
}
