/*
 * Streams an AI reply to each added chat message not sent by the bot. Handle loads the bot and
 * chat, retrieves matching snippets from the bot's embedding store, and asks AIChatProviderFactory
 * for a reply stream. On the first update it stores debug contexts and publishes the request's
 * token breakdown, then publishes each chunk followed by a completion, stop or failure event.
 * After completion or cancellation the accumulated reply is saved, and a successful save publishes
 * the reply's token count.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Vectors;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Infrastructure.Services;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Consumers.AIChatBotMessages;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;
using SeldeLia.DevKit.Domain.Events;
using SeldeLia.DevKit.Domain.Services;

using MediatR;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SeldeLia.DevKit.AIChatBot.Consumers;

internal class SendMessageToBot : INotificationHandler<MessageAdded>
{
    private readonly IAIChatProviderFactory _aiProviderFactory;
    private readonly ILogger<SendMessageToBot> _logger;
    private readonly IBotRepository _botRepository;
    private readonly IChatRepository _chatRepository;
    private readonly IInternalChatService _chatService;
    private readonly IRequestDispatcher _requestDispatcher;
    private readonly IChunkRepository _chunkRepository;
    private readonly IEmbeddingGenerator _embeddingGenerator;
    private readonly IEmbeddingRepository _embeddingRepository;
    private readonly ITokenCalculator _tokenCalculator;

    public SendMessageToBot(
        IAIChatProviderFactory aiProviderFactory,
        ILogger<SendMessageToBot> logger,
        IBotRepository botRepository,
        IChatRepository chatRepository,
        IInternalChatService chatService,
        IRequestDispatcher requestDispatcher,
        IChunkRepository chunkRepository,
        IEmbeddingGenerator embeddingGenerator,
        IEmbeddingRepository embeddingRepository,
        ITokenCalculator tokenCalculator
        )
    {        
        _logger = logger;        
        _aiProviderFactory = aiProviderFactory;
        _botRepository = botRepository;
        _chatRepository = chatRepository;
        _chatService = chatService;
        _requestDispatcher = requestDispatcher;
        _chunkRepository = chunkRepository;
        _embeddingGenerator = embeddingGenerator;
        _embeddingRepository = embeddingRepository;
        _tokenCalculator = tokenCalculator;
    }

    public async Task Handle(MessageAdded request, CancellationToken cancellationToken)
    {
        // Messages sent by the bot are ignored, so only other senders get a reply.
        if (request.Sender == MessageSender.Bot) return;

        var bot = await _botRepository.GetByIdAsync(request.BotId);
        // A missing bot is only logged; the method returns before the try, so no failure event is
        // published.
        if (bot is null)
        {
            _logger.LogError("Sending message to AI model was failed because bot {BotId} was not found!", request.BotId);
            return;
        }

        try
        {
            // If this returns null, reading chat.Messages below throws; that is not a
            // cancellation, so it ends in the outer catch as BotStreamContentFailed.
            var chat = await _chatRepository.GetByIdAsync(request.ChatId);

            // Declared outside the inner try so the partial text survives a cancellation and is
            // still saved.
            var fullBotMessageContent = string.Empty;

            try
            {
                // The new message is left out because the factory appends request.Content as the
                // final user turn; keeping it here would send it twice.
                var chatHistoryMessages = chat.Messages.Where(m => m.Id != request.MessageId).ToList();

                var embeddingMessages = await GetEmbeddingMessages(bot.EmbeddingId, request.Content, cancellationToken);

                var userMessageSent = false;

                var responseStream = await _aiProviderFactory.GetStreamingChatMessageContentsAsync(bot.LLMParameters, bot.Prompts, request.Content, chatHistoryMessages, embeddingMessages.Select(e => e.Content), cancellationToken);
                await foreach (var update in responseStream)
                {
                    // Runs once, on the first update, so contexts and token usage are recorded
                    // only after the model starts answering; a stream that yields nothing records
                    // neither.
                    if (!userMessageSent)
                    {
                        await AddMessagesContexts(request, bot, embeddingMessages, cancellationToken);
                        await PublishUserMessageSent(request, bot, chatHistoryMessages, embeddingMessages, cancellationToken);
                        userMessageSent = true;
                    }

                    // Empty chunks are neither appended nor published.
                    if (update is not null && !string.IsNullOrEmpty(update.Content))
                    {
                        fullBotMessageContent += update.Content;

                        // Checked after appending, so on cancellation this chunk is kept in the
                        // saved reply but is not published.
                        cancellationToken.ThrowIfCancellationRequested();

                        // Carries the chunk and the text so far: chunks "Hel" then "lo" publish
                        // ("Hel", "Hel") then ("lo", "Hello").
                        await _requestDispatcher.PublishEvent(new BotStreamContentReceived(request.ChatId, request.BotId, request.UserId, update.Content, fullBotMessageContent), cancellationToken);
                    }
                }

                await _requestDispatcher.PublishEvent(new BotStreamContentCompleted(request.ChatId, request.BotId, request.UserId, fullBotMessageContent), cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Also reached when cancellation hits retrieval or kernel setup before any chunk
                // arrives; CancellationToken.None lets the stop event go out after the request's
                // token has fired.
                LogCanceledMessage(request, bot);

                await _requestDispatcher.PublishEvent(new BotStreamContentStopped(request.ChatId, request.BotId, request.UserId), CancellationToken.None);
            }

            // Runs after a cancel as well, so a partial reply (possibly empty) is still saved and
            // billed; no token is passed, as the original one may already be cancelled.
            await AddBotMessage(request, fullBotMessageContent, CancellationToken.None);

            // Also logged after a cancel or a failed save, since AddBotMessage only logs a save
            // failure.
            LogSuccessfulMessage(request, bot);
        }
        catch (Exception ex)
        {
            // Any other exception from loading, setup, streaming or saving ends here; bot is
            // non-null because the null case returned before the try.
            LogFailedMessage(ex, request, bot);

            await _requestDispatcher.PublishEvent(new BotStreamContentFailed(request.ChatId, request.BotId, request.UserId), cancellationToken);
        }
    }

    private async Task AddMessagesContexts(MessageAdded request, Bot bot, IEnumerable<GetEmbeddingContextDto> embeddingMessages, CancellationToken cancellationToken)
    {
        if (!bot.AccessControl.DebugeMode) return; // only in debug mode we add messages contexts which could be a lot and waste storage space.

        // All of the bot's prompt texts and the retrieved snippets are stored against the user's
        // message; a failed result is logged and streaming carries on.
        var addMessagesContextsResult =
            await _chatService.AddMessageContexts(request.ChatId, request.MessageId, bot.Prompts.Select(p => p.Content), embeddingMessages, cancellationToken);

        if (!addMessagesContextsResult.IsSuccess)
        {
            _logger.LogError("Failed to add contexts (prompts and embeddings) to message {MessageId}", request.MessageId);
        }
    }

    private async Task PublishUserMessageSent(MessageAdded request, Bot bot, List<Message> chatHistoryMessages, IEnumerable<GetEmbeddingContextDto> embeddingMessages, CancellationToken cancellationToken)
    {
        // Each part is counted on its own content: prompts of 10 and 20 tokens give
        // totalPromptsTokens 30, and no snippets give totalEmbeddingTokens 0.
        int totalPromptsTokens = bot.Prompts.Sum(p => _tokenCalculator.CalculateTokens(p.Content));

        int totalHistoryTokens = chatHistoryMessages.Sum(m => _tokenCalculator.CalculateTokens(m.Content));

        int totalEmbeddingTokens = embeddingMessages.Sum(e => _tokenCalculator.CalculateTokens(e.Content));

        var messageTokensCount = _tokenCalculator.CalculateTokens(request.Content);

        await _requestDispatcher.PublishEvent(new UserMessageSent(request.MessageId, request.ChatId, request.BotId, request.UserId, messageTokensCount, totalPromptsTokens, totalHistoryTokens, totalEmbeddingTokens), cancellationToken);
    }

    private async Task PublishBotMessageReceived(MessageAdded request, string botMessageId, string fullBotMessageContent, CancellationToken cancellationToken)
    {
        // Counts the whole saved reply, which is partial after a cancel, under the id the save
        // returned.
        int botMessageTokensCount = _tokenCalculator.CalculateTokens(fullBotMessageContent);

        await _requestDispatcher.PublishEvent(new BotMessageReceived(botMessageId, request.ChatId, request.BotId, request.UserId, botMessageTokensCount), cancellationToken);
    }

    private async Task<IEnumerable<GetEmbeddingContextDto>> GetEmbeddingMessages(string embeddingId, string userMessage, CancellationToken cancellationToken)
    {
        // No embedding id, a missing embedding record or a null search result each give an empty
        // list, so the bot answers from prompts and history alone.
        if (embeddingId.IsNullOrEmptyOrWhiteSpace())
        {
            return new List<GetEmbeddingContextDto>();
        }

        var embedding = await _embeddingRepository.GetByIdAsync(embeddingId);

        if (embedding is null)
        {
            return new List<GetEmbeddingContextDto>();
        }

        // The message is embedded with the provider, key, model and endpoint stored on the
        // embedding record, then searched against that embedding's chunks with its
        // MaxSimilarChunks value.
        var vector = await _embeddingGenerator.GenerateEmbeddings(userMessage, embedding.Provider, embedding.ApiKey, embedding.ModelName, embedding.Endpoint, cancellationToken);

        var retrievedChunks = await _chunkRepository.SearchChunks(embedding.SystemName, embedding.Id, vector, embedding.MaxSimilarChunks);

        if (retrievedChunks is null)
        {
            return new List<GetEmbeddingContextDto>();
        }

        // EmbeddingScoreIsBelowMin receives the distance metric so the threshold test can depend
        // on it; ToList materializes the result because it is read more than once: for the model
        // call, the debug contexts and the token count.
        return
            retrievedChunks
            .Where(r => !Embedding.EmbeddingScoreIsBelowMin(r.Score, embedding.MinSimilarityScore, embedding.DistanceMetric))
            .Select(r => new GetEmbeddingContextDto { Score = r.Score, Content = r.Text })
            .ToList();
    }

    private async Task AddBotMessage(MessageAdded request, string content, CancellationToken cancellationToken)
    {
        // Saved without a cancellation token; on failure no BotMessageReceived is published, since
        // that event needs the saved message's id.
        var addBotMessageResult = await _chatService.AddBotMessage(request.ChatId, content);

        if (!addBotMessageResult.IsSuccess)
        {
            _logger.LogError("Failed to add bot message to chat {ChatId}. The credits will not be subtracted!!!", request.ChatId);
            return;
        }

        await PublishBotMessageReceived(request, addBotMessageResult.Value.EntityId, content, cancellationToken);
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
