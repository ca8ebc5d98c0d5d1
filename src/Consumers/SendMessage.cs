/*
 * Answers a user's chat message by streaming a reply from the bot's language model and publishing
 * events as the reply arrives. Handle loads the bot and the chat, looks up stored text chunks
 * similar to the user's text, and passes the chat history and those chunks to the kernel factory's
 * stream. On the first streamed item it may store the prompts and chunks as message contexts, and
 * it publishes UserMessageSent with token counts. Each non-empty chunk is added to a running text
 * and published. After the stream completes or is cancelled, the text is saved as the bot's
 * message, and BotMessageReceived is published once the save succeeds.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Extensions;
using MediatR;
using Microsoft.Extensions.Logging;
using Microsoft.SemanticKernel;

namespace SeldeLia.DevKit.AIChatBot.Consumers;

internal class SendMessage : INotificationHandler<MessageAdded>
{
    private readonly SemanticKernelFactory _semanticKernelFactory;
    private readonly ILogger<SendMessage> _logger;
    private readonly IBotRepository _botRepository;
    private readonly IChatRepository _chatRepository;
    private readonly IInternalChatService _chatService;
    private readonly IRequestDispatcher _requestDispatcher;
    private readonly IChunkRepository _chunkRepository;
    private readonly IEmbeddingGenerator _embeddingGenerator;
    private readonly IEmbeddingRepository _embeddingRepository;
    private readonly ITokenCalculator _tokenCalculator;
    private readonly ICulture _culture;

    public SendMessage(
        SemanticKernelFactory semanticKernelFactory,
        ILogger<SendMessage> logger,
        IBotRepository botRepository,
        IChatRepository chatRepository,
        IInternalChatService chatService,
        IRequestDispatcher requestDispatcher,
        IChunkRepository chunkRepository,
        IEmbeddingGenerator embeddingGenerator,
        IEmbeddingRepository embeddingRepository,
        ITokenCalculator tokenCalculator,
        ICulture culture)
    {
        _logger = logger;
        _semanticKernelFactory = semanticKernelFactory;
        _botRepository = botRepository;
        _chatRepository = chatRepository;
        _chatService = chatService;
        _requestDispatcher = requestDispatcher;
        _chunkRepository = chunkRepository;
        _embeddingGenerator = embeddingGenerator;
        _embeddingRepository = embeddingRepository;
        _tokenCalculator = tokenCalculator;
        _culture = culture;
    }

    public async Task Handle(MessageAdded request, CancellationToken cancellationToken)
    {
        // Only user messages get a reply; a bot-sent MessageAdded returns before any lookup or
        // model call.
        if (request.Sender == MessageSender.Bot)
        {
            return;
        }

        // A missing bot is only logged, and no failure event is published, so no client event
        // reports this case.
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot is null)
        {
            _logger.LogError("Sending message to AI model was failed because bot {BotId} was not found!", request.BotId);
            return;
        }

        // Image bots are answered by SendAndReceiveImageMessage.
        if (bot.BotType == BotType.ImageGeneration)
        {
            return;
        }

        try
        {
            // If no chat is found, reading chat.Messages below throws, and the outer catch logs
            // the error and publishes BotStreamContentFailed.
            var chat = await _chatRepository.GetByIdAsync(request.ChatId);
            // Declared outside the inner try so the save after the cancellation catch still sees
            // the text gathered before the stream stopped.
            var fullBotMessageContent = string.Empty;
            try
            {
                var chatHistoryMessages = chat.Messages
                    .Where(m => m.Id != request.MessageId) // Exclude the current user message if it was already added to chat messages
                    .ToList();

                // The same chunk list feeds the model prompt, the debug contexts and the embedding
                // token count, so all three stay consistent.
                var embeddingMessages = await GetEmbeddingMessages(bot.EmbeddingId, request.Content, cancellationToken);

                // If the stream yields no items at all, neither contexts nor UserMessageSent are
                // produced, but an empty bot message is still saved below.
                var userMessageSent = false;
                var stream = await _semanticKernelFactory.GetStreamingChatMessageContents(
                request.Content,
                bot.LLMParameters,
                bot.Prompts,
                _culture,
                chatHistoryMessages,
                embeddingMessages.Select(e => e.Content),
                cancellationToken);

                await foreach (var botMessage in stream)
                {
                    if (!userMessageSent) // publish user message sent only once when response tokens are available
                    {
                        await AddMessagesContexts(request, bot, embeddingMessages, cancellationToken);
                        await PublishUserMessageSent(request, bot, chatHistoryMessages, embeddingMessages, cancellationToken);
                        userMessageSent = true;
                    }

                    // Empty chunks are neither added to the full text nor published.
                    if (botMessage is not null && !string.IsNullOrEmpty(botMessage.Content))
                    {
                        fullBotMessageContent += botMessage.Content;

                        // The check comes after the append, so on cancellation the latest chunk is
                        // part of the saved text but was never published as streamed content.
                        cancellationToken.ThrowIfCancellationRequested();

                        // Both the new piece and the running total are sent: for chunks "Hel" then
                        // "lo", the events carry ("Hel", "Hel") and then ("lo", "Hello").
                        await _requestDispatcher.PublishEvent(new BotStreamContentReceived(request.ChatId, request.BotId, request.UserId, botMessage.Content, fullBotMessageContent), cancellationToken);
                    }
                }

                // Reached only when the stream ends without cancellation, so a client gets either
                // Completed or Stopped for a reply, not both.
                await _requestDispatcher.PublishEvent(new BotStreamContentCompleted(request.ChatId, request.BotId, request.UserId, fullBotMessageContent, request.MessageId, request.Metadata), cancellationToken);
            }
            catch (OperationCanceledException)
            {
                LogCanceledMessage(request, bot);

                // CancellationToken.None is passed because the request token is already cancelled
                // at this point and the stop event must still go out.
                await _requestDispatcher.PublishEvent(new BotStreamContentStopped(request.ChatId, request.BotId, request.UserId, request.MessageId, request.Metadata), CancellationToken.None);
            }

            // This runs after both normal completion and cancellation, so a cancelled reply is
            // saved with its partial text, or as an empty string if cancelled before any content
            // arrived. CancellationToken.None is passed so that a cancelled reply is still saved
            // and charged.
            await AddBotMessage(request, fullBotMessageContent, CancellationToken.None);

            // Also logged after a cancelled stream, because the catch above lets execution
            // continue to the save and this log.
            LogSuccessfulMessage(request, bot);
        }
        catch (Exception ex)
        {
            // Catches errors from loading the chat, the embedding search, the stream and the save,
            // but not cancellations already handled by the inner catch.
            LogFailedMessage(ex, request, bot);

            await _requestDispatcher.PublishEvent(new BotStreamContentFailed(request.ChatId, request.BotId, request.UserId, request.MessageId, request.Metadata), cancellationToken);
        }
    }

    private async Task AddMessagesContexts(MessageAdded request, Bot bot, IEnumerable<GetEmbeddingContextDto> embeddingMessages, CancellationToken cancellationToken)
    {
        // Contexts are stored only in debug mode. A failure to store them is logged but does not
        // stop the stream.
        if (!bot.AccessControl.DebugeMode)
        {
            return;
        }

        // Prompts are localized with the same culture given to the kernel factory, so the stored
        // contexts match what the model received.
        var result = await _chatService.AddMessageContexts(request.ChatId, request.MessageId, bot.GetLocalizedPrompts(_culture).Select(p => p.Content), embeddingMessages, cancellationToken);
        if (!result.IsSuccess)
        {
            _logger.LogError("Failed to add contexts (prompts and embeddings) to message {MessageId}", request.MessageId);
        }
    }

    private async Task PublishUserMessageSent(MessageAdded request, Bot bot, List<Message> chatHistoryMessages, IEnumerable<GetEmbeddingContextDto> embeddingMessages, CancellationToken cancellationToken)
    {
        // Each part is counted separately. For example, prompts of 120 tokens, history of 300,
        // chunks of 80 and a message of 20 yield UserMessageSent(…, 20, 120, 300, 80).
        var promptTokens = bot.GetLocalizedPrompts(_culture).Sum(p => _tokenCalculator.CalculateTokens(p.Content));
        var historyTokens = chatHistoryMessages.Sum(m => _tokenCalculator.CalculateTokens(m.Content));
        var embeddingTokens = embeddingMessages.Sum(e => _tokenCalculator.CalculateTokens(e.Content));
        var messageTokens = _tokenCalculator.CalculateTokens(request.Content);

        await _requestDispatcher.PublishEvent(
            new UserMessageSent(
                request.MessageId,
                request.ChatId,
                request.BotId,
                request.UserId,
                messageTokens,
                promptTokens,
                historyTokens,
                embeddingTokens), cancellationToken);
    }
    private async Task PublishBotMessageReceived(MessageAdded request, string botMessageId, string fullBotMessageContent, CancellationToken cancellationToken)
    {
        // Output tokens are counted from the full saved text, including text gathered before a
        // cancellation.
        var messageTokens = _tokenCalculator.CalculateTokens(fullBotMessageContent);

        await _requestDispatcher.PublishEvent(new BotMessageReceived(botMessageId, request.ChatId, request.BotId, request.UserId, messageTokens), cancellationToken);
    }

    private async Task<IEnumerable<GetEmbeddingContextDto>> GetEmbeddingMessages(string embeddingId, string userMessage, CancellationToken cancellationToken)
    {
        // With no embedding configured, an empty list is returned, so the model gets no retrieved
        // context and the embedding tokens sum to 0.
        if (embeddingId.IsNullOrEmptyOrWhiteSpace())
        {
            return new List<GetEmbeddingContextDto>();
        }

        var embedding = await _embeddingRepository.GetByIdAsync(embeddingId);
        if (embedding is null)
        {
            return new List<GetEmbeddingContextDto>();
        }

        var embeddings = await _embeddingGenerator.GenerateEmbeddings(userMessage,
            embedding.Provider,
            embedding.ApiKey,
            embedding.ModelName,
            embedding.Endpoint,
            cancellationToken);

        // The search is scoped by the embedding's system name and id and is given its
        // MaxSimilarChunks limit. A null result is treated as no matches.
        var searchResult = await _chunkRepository.SearchChunks(embedding.SystemName, embedding.Id, embeddings, embedding.MaxSimilarChunks);

        if (searchResult is null)
        {
            return new List<GetEmbeddingContextDto>();
        }

        // Whether a score counts as too low is decided by EmbeddingScoreIsBelowMin using the
        // distance metric, since higher or lower can mean closer depending on the metric.
        return searchResult
            .Where(r => !Embedding.EmbeddingScoreIsBelowMin(r.Score, embedding.MinSimilarityScore, embedding.DistanceMetric))
            .Select(r => new GetEmbeddingContextDto() { Score = r.Score, Content = r.Text }).ToList();
    }

    private async Task AddBotMessage(MessageAdded request, string content, CancellationToken cancellationToken)
    {
        // The user message's Metadata is copied onto the bot message.
        var result = await _chatService.AddBotMessage(new SendMessageDto { ChatId = request.ChatId, Content = content, Metadata = request.Metadata }, cancellationToken);
        if (!result.IsSuccess)
        {
            // On failure BotMessageReceived is not published, so the reply's output tokens are
            // never reported.
            _logger.LogError("Failed to add bot message to chat {ChatId}. The credits will not be subtracted!!!", request.ChatId);

            return;
        }

        // The saved message's EntityId becomes the bot message id in the event.
        await PublishBotMessageReceived(request, result.Value.EntityId, content, cancellationToken);
    }

    private void LogFailedMessage(Exception ex, MessageAdded request, Bot bot)
    {
        _logger.LogError(ex, "Failed to send message by user {UserId} to AI model {ModelName} via bot {BotId}", request.UserId, bot.LLMParameters.ModelName, bot.Id);
    }

    private void LogSuccessfulMessage(MessageAdded request, Bot bot)
    {
        _logger.LogInformation("Sent message by user {UserId} to AI model {ModelName} via bot {BotId}", request.UserId, bot.LLMParameters.ModelName, bot.Id);
    }

    private void LogCanceledMessage(MessageAdded request, Bot bot)
    {
        _logger.LogWarning("User {UserId} canceled the operation while streaming content from AI model {ModelName} via bot {BotId}", request.UserId, bot.LLMParameters.ModelName, bot.Id);
    }
}
