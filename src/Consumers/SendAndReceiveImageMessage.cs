/*
 * Generates images for user messages sent to image-generation bots and records the exchange in the
 * chat. On a MessageAdded notification it skips bot-sent messages and other bot types, then loads
 * the user's message and, in debug mode, attaches the localized prompts as message contexts. Image
 * attachments are turned into base64 and passed to Gemini as zero, one or several reference
 * images. The reply is then handled in order: a UserMessageSent token event, storing the bot
 * message with BotMessageReceived, and BotStreamContentCompleted. Cancellation publishes
 * BotStreamContentStopped and other exceptions publish BotStreamContentFailed.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Infrastructure.Gemini;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Services;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Domain.Services;
using Microsoft.Extensions.Logging;
using MediatR;

namespace SeldeLia.DevKit.AIChatBot.Consumers;

/// <summary>
/// Consumer for generating images from prompts and optional attachments.
/// </summary>
internal class SendAndReceiveImageMessage(IGeminiService geminiService,
                                          ILogger<SendAndReceiveImageMessage> logger,
                                          IBotRepository botRepository,
                                          IChatRepository chatRepository,
                                          IInternalChatService chatService,
                                          IRequestDispatcher requestDispatcher,
                                          ITokenCalculator tokenCalculator,
                                          IFileService fileService,
                                          ICulture culture) : INotificationHandler<MessageAdded>
{
    private readonly IGeminiService _geminiService = geminiService;
    private readonly ILogger<SendAndReceiveImageMessage> _logger = logger;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly IInternalChatService _chatService = chatService;
    private readonly IRequestDispatcher _requestDispatcher = requestDispatcher;
    private readonly ITokenCalculator _tokenCalculator = tokenCalculator;
    private readonly IFileService _fileService = fileService;
    private readonly ICulture _culture = culture;

    /// <summary>
    /// Handles the message added event and generates images using Gemini.
    /// </summary>
    /// <param name="request">Message added event payload.</param>
    /// <param name="cancellationToken">Cancellation token for async operations.</param>
    public async Task Handle(MessageAdded request, CancellationToken cancellationToken)
    {
        // Bot-sent messages are ignored, so only user messages start image generation.
        if (request.Sender == MessageSender.Bot)
            return;

        // The bot lookup sits outside the try block, so an exception here reaches the caller and
        // no failure event is published.
        var bot = await _botRepository.GetByIdAsync(request.BotId);
        if (bot == null)
        {
            _logger.LogError("Sending message to AI model was failed because bot {BotId} was not found!", request.BotId);
            return;
        }

        // Bots of any other type return here without logging anything.
        if (bot.BotType != BotType.ImageGeneration)
            return;

        try
        {
            // From here on, any exception, including one from these lookups, ends up in the catch
            // blocks below and becomes a stopped or failed event.
            var chat = await _chatRepository.GetByIdAsync(request.ChatId);
            var userMessage = chat.Messages.FirstOrDefault(m => m.Id == request.MessageId);

            if (userMessage == null)
            {
                _logger.LogError("User message {MessageId} was not found in chat {ChatId}", request.MessageId, request.ChatId);
                return;
            }

            // Null is passed for embedding messages, so only the localized prompt contents are
            // recorded, and only when the bot's debug mode is on.
            await AddMessagesContexts(request, bot, null, cancellationToken);

            // Null when the message has no usable image attachments.
            var referenceImages = await GetReferenceImagesBase64(userMessage.Attachments);

            var prompts = bot.GetLocalizedPrompts(_culture);

            GeminiResponse geminiResponse;
            // The overload depends on the number of references: no images sends text only, exactly
            // one uses the single-image parameter, and two or more pass the whole list.
            if (referenceImages == null || !referenceImages.Any())
            {
                geminiResponse = await _geminiService.GenerateImageAsync(
                    message: request.Content,
                    parameters: bot.LLMParameters,
                    prompts: prompts
                );
            }
            else if (referenceImages.Count() == 1)
            {
                geminiResponse = await _geminiService.GenerateImageAsync(
                    message: request.Content,
                    parameters: bot.LLMParameters,
                    prompts: prompts,
                    referenceImageBase64: referenceImages.First()
                );
            }
            else
            {
                geminiResponse = await _geminiService.GenerateImageAsync(
                    message: request.Content,
                    parameters: bot.LLMParameters,
                    prompts: prompts,
                    referenceImagesBase64: referenceImages
                );
            }

            // Starts as an empty list, so the token sums and the stored message get an empty list
            // rather than null when Gemini returns no images.
            var generatedImagesBase64 = new List<string>();
            if (geminiResponse.Base64Attachments != null && geminiResponse.Base64Attachments.Any())
            {
                generatedImagesBase64 = geminiResponse.Base64Attachments.ToList();
            }

            // The token total for this user event is the user's text tokens plus the tokens of the
            // generated image strings.
            await PublishUserMessageSent(request, bot, generatedImagesBase64, cancellationToken);
            // A null reply text is stored as an empty string.
            await AddBotMessage(request, geminiResponse.Text ?? string.Empty, generatedImagesBase64, cancellationToken);

            // Published even when AddBotMessage could not store the reply, and it carries the raw
            // Text, which may be null.
            await _requestDispatcher.PublishEvent(
                new BotStreamContentCompleted(
                    request.ChatId,
                    request.BotId,
                    request.UserId,
                    geminiResponse.Text,
                    request.MessageId,
                    request.Metadata
                ),
                cancellationToken
            );

            LogSuccessfulMessage(request, bot);
        }
        catch (OperationCanceledException)
        {
            // The stopped event is published without the cancellation token, so the
            // already-canceled token is not handed to it.
            LogCanceledMessage(request, bot);
            await _requestDispatcher.PublishEvent(new BotStreamContentStopped(request.ChatId, request.BotId, request.UserId, request.MessageId, request.Metadata));
        }
        catch (Exception ex)
        {
            LogFailedMessage(ex, request, bot);
            await _requestDispatcher.PublishEvent(new BotStreamContentFailed(request.ChatId, request.BotId, request.UserId, request.MessageId, request.Metadata), cancellationToken);
        }
    }

    /// <summary>
    /// Returns null in three cases: there are no attachments, none are images, or every conversion
    /// failed or came back blank. Example: with three image attachments where one download throws,
    /// the warning is logged and two strings are returned.
    /// </summary>
    private async Task<IEnumerable<string>?> GetReferenceImagesBase64(IEnumerable<Attachment>? attachments)
    {
        if (attachments == null || !attachments.Any())
            return null;

        var imageAttachments = attachments
            .Where(a => a.FileType == Contracts.Models.FileType.Image)
            .ToList();

        if (!imageAttachments.Any())
            return null;

        var base64Images = new List<string>();

        foreach (var attachment in imageAttachments)
        {
            try
            {
                // Each conversion is awaited in turn, so the order of the references follows the
                // attachment order.
                var base64 = await _fileService.GetBase64FromFileUrl(attachment.FileUrl);
                if (!base64.IsNullOrEmptyOrWhiteSpace()) base64Images.Add(base64);
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed to convert attachment {FileName} to base64", attachment.FileName);
            }
        }

        return base64Images.Any() ? base64Images : null;
    }

    private async Task PublishUserMessageSent(MessageAdded request, Bot bot, List<string> attachments, CancellationToken cancellationToken)
    {
        // Prompt tokens are the sum over the localized prompts; for example, prompts of 10 and 15
        // tokens give 25. The two trailing zeros are passed as fixed values.
        var promptTokens = bot.GetLocalizedPrompts(_culture).Sum(p => _tokenCalculator.CalculateTokens(p.Content));
        var messageTokens = _tokenCalculator.CalculateTokens(request.Content);
        var attachmentTokens = 0;

        // Guards against a null list and adds the token count of each base64 string.
        if (attachments != null)
            attachmentTokens = attachments.Sum(_tokenCalculator.CalculateTokens);

        await _requestDispatcher.PublishEvent(
            new UserMessageSent(request.MessageId, request.ChatId, request.BotId, request.UserId, messageTokens + attachmentTokens, promptTokens, 0, 0),
            cancellationToken
        );
    }

    private async Task PublishBotMessageReceived(MessageAdded request, string botMessageId, string botMessageContent, List<string> attachments, CancellationToken cancellationToken)
    {
        // The bot's token total is its reply text plus every generated image string.
        var messageTokens = _tokenCalculator.CalculateTokens(botMessageContent);
        var attachmentTokens = 0;

        if (attachments != null)
            attachmentTokens = attachments.Sum(_tokenCalculator.CalculateTokens);

        await _requestDispatcher.PublishEvent(
            new BotMessageReceived(botMessageId, request.ChatId, request.BotId, request.UserId, messageTokens + attachmentTokens),
            cancellationToken
        );
    }

    private async Task AddBotMessage(MessageAdded request, string content, List<string> generatedImagesBase64, CancellationToken cancellationToken)
    {
        var message = new SendMessageDto
        {
            Content = content,
            ChatId = request.ChatId,
            AttachmentsBase64 = generatedImagesBase64,
            Metadata = request.Metadata,
        };


        // The generated images go to the chat service in the DTO as base64 strings.
        var result = await _chatService.AddBotMessage(message, cancellationToken);

        // BotMessageReceived is published only after the reply has been stored. On failure the
        // method logs and returns without that event, as the log message says about credits.
        if (!result.IsSuccess)
        {
            _logger.LogError("Failed to add bot message to chat {ChatId}. The credits will not be subtracted!!!", request.ChatId);
            return;
        }

        // The stored message's EntityId is used as the bot message id in the token event.
        await PublishBotMessageReceived(request, result.Value.EntityId, content, message.AttachmentsBase64, cancellationToken);
    }

    private void LogFailedMessage(Exception ex, MessageAdded request, Bot bot)
    {
        // The bot is non-null here because Handle returns before the try block when the lookup
        // fails.
        _logger.LogError(
            ex,
            "Failed to send message by user {UserId} to AI model {ModelName} via bot {BotId}. ExceptionMessage = {ExceptionMessage}",
            request.UserId,
            bot.LLMParameters.ModelName,
            bot.Id,
            ex.Message);
    }

    private void LogSuccessfulMessage(MessageAdded request, Bot bot)
    {
        _logger.LogInformation(
            "Sent message by user {UserId} to AI model {ModelName} via bot {BotId}",
            request.UserId,
            bot.LLMParameters.ModelName,
            bot.Id);
    }

    private void LogCanceledMessage(MessageAdded request, Bot bot)
    {
        // Logged at warning level, so cancellations stand apart from the error-level failures
        // above.
        _logger.LogWarning("User {UserId} canceled the operation while streaming content from AI model {ModelName} via bot {BotId}",
                           request.UserId, bot.LLMParameters.ModelName, bot.Id);
    }

    private async Task AddMessagesContexts(MessageAdded request, Bot bot, IEnumerable<GetEmbeddingContextDto>? embeddingMessages, CancellationToken cancellationToken)
    {
        // Contexts are recorded only when this access-control flag is set; otherwise the method
        // returns after a debug log.
        if (!bot.AccessControl.DebugeMode)
        {
            _logger.LogDebug("Skipping adding message contexts to message {MessageId} because bot debug mode is disabled", request.MessageId);
            return;
        }

        var prompts = bot.GetLocalizedPrompts(_culture);
        // Only the prompt contents are passed, and the embedding messages are forwarded as
        // received, which is null from Handle.
        var result = await _chatService.AddMessageContexts(request.ChatId, request.MessageId, prompts.Select(p => p.Content), embeddingMessages, cancellationToken);

        if (!result.IsSuccess)
        {
            // A failure is only logged, and image generation in Handle carries on.
            _logger.LogError("Failed to add contexts (prompts and embeddings) to message {MessageId}", request.MessageId);
        }
    }
}
