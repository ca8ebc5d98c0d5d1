namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.AddMessageContexts;

/// <summary>
/// Keeps the prompts and the retrieved knowledge-base passages that went with a message on it, and
/// publishes the chat's events once the chat is saved.
/// </summary>
internal class AddMessageContextsUseCase(
    IChatRepository chatRepository,
    IRequestDispatcher requestDispatcher,
    ILogger<AddMessageContextsUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<AddMessageContextsRequest, CommandResult>
{
    private readonly IChatRepository _chatRepository = chatRepository;

    public async Task<CommandResult> Handle(AddMessageContextsRequest request, CancellationToken cancellationToken)
    {
        var chat = await _chatRepository.GetByIdAsync(request.ChatId);
        if (chat is null)
        {
            throw AIChatBotExceptions.ChatNotFound(request.ChatId);
        }

        var version = chat.Version;
        // No passages (as for image bots) are kept as an empty list.
        var embeddingContexts = (request.EmbeddingContexts ?? []).Select(c => EmbeddingContext.Create(c.Content, c.Score));
        chat.AddMessageContexts(request.MessageId, request.Prompts ?? [], embeddingContexts);

        await _chatRepository.ConcurrencySafeUpdateAsync(chat, version);
        await PublishDomainEventsAsync(chat.GetDomainEvents(), cancellationToken);

        return CommandResult.Create(Constants.EmptyString, request.MessageId);
    }
}
