/*
 * Builds a detailed view of one chat. The view holds the mapped chat with its bot name and owner
 * email, and each message paired with its credit record. It also holds totals of credits, input
 * tokens and output tokens across those messages. Credits are fetched one message at a time, in
 * message order. The totals are computed before the review setting is applied, so they stay in the
 * result even when the per-message list is removed. This handler makes no access check against the
 * current user.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Contracts.Services;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChatDetails;

internal class GetChatDetailsUseCase(IMapper mapper, IChatRepository chatRepository,
    ILogger<GetChatDetailsUseCase> logger, IBotRepository botRepository,
    IUserAccessorService userAccessorService,
    ICreditRepository creditRepository,
    ISettingRepository settingRepository) : BaseQueryHandler(mapper, logger),
    IRequestHandler<GetChatDetailsRequest, GetChatDetailsDto>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly IUserAccessorService _userAccessorService = userAccessorService;
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly ISettingRepository _settingRepository = settingRepository;

    public async Task<GetChatDetailsDto> Handle(GetChatDetailsRequest request, CancellationToken cancellationToken)
    {
        var chat = await _chatRepository.GetByIdAsync(request.Id);
        if (chat is null)
        {
            throw AIChatBotExceptions.ChatNotFound(request.Id);
        }

        var chatDto = _mapper.Map<GetChatDto>(chat);
        chatDto.BotDisplayName = await GetBotName(chat.BotId);
        chatDto.UserEmail = await _userAccessorService.GetEmailByUserIdIfExists(chat.UserId);

        // The message list is built first because the credit and token totals in the initializer
        // below are all derived from it.
        var detailedMessages = await GetDetailedMessages(chat);
        // TotalCredits adds each message's credit amount; a message with no credit record adds the
        // amount of a freshly constructed GetCreditDto.
        var details = new GetChatDetailsDto
        {
            Chat = chatDto,
            AllowChatReview = await ChatReviewIsAllowed(chat.BotId, chat.UserId),
            DetailedMessages = detailedMessages,
            TotalCredits = detailedMessages.Sum(m => m.Credit.Amount),
            TotalOutputTokens = GetTotalOutputTokens(detailedMessages),
            TotalInputTokens = GetTotalInputTokens(detailedMessages)
        };

        // When review is not allowed, only the message list is dropped; the chat data and all
        // three totals are still returned.
        if (!details.AllowChatReview)
        {
            details.DetailedMessages = null;
        }

        return details;
    }

    /// <summary>
    /// Missing settings count as allowed, and so does any value other than an explicit false.
    /// </summary>
    private async Task<bool> ChatReviewIsAllowed(string botId, string userId)
    {
        return (await _settingRepository.GetUserBotSettings(userId, botId))?.AllowChatReview != false;
    }

    /// <summary>
    /// Every message whose token type is not Output adds its message, prompt, history and embedding
    /// tokens. For example, an Input message with 10 message, 50 prompt, 20 history and 0 embedding
    /// tokens adds 80.
    /// </summary>
    private int GetTotalInputTokens(IEnumerable<GetMessageDetailsDto> detailedMessages)
    {
        var totalInputTokens = 0;
        foreach (var messageDetails in detailedMessages)
        {
            var tokenization = messageDetails.Credit.Usage.Tokenization;
            if (tokenization.TokenType != TokenType.Output)
            {
                totalInputTokens += tokenization.MessageTokens + tokenization.PromptTokens
                   + tokenization.HistoryTokens + tokenization.EmbeddingTokens;
            }
        }

        return totalInputTokens;
    }

    /// <summary>
    /// Every message whose token type is not Input adds only its message tokens. A token type other
    /// than Input or Output would therefore count toward both totals.
    /// </summary>
    private int GetTotalOutputTokens(IEnumerable<GetMessageDetailsDto> detailedMessages)
    {
        var totalOutputTokens = 0;
        foreach (var messageDetails in detailedMessages)
        {
            var tokenization = messageDetails.Credit.Usage.Tokenization;
            if (tokenization.TokenType != TokenType.Input)
            {
                totalOutputTokens += tokenization.MessageTokens;
            }
        }

        return totalOutputTokens;
    }

    private async Task<IEnumerable<GetMessageDetailsDto>> GetDetailedMessages(Chat chat)
    {
        var detailedMessages = new List<GetMessageDetailsDto>();
        foreach (var message in chat.Messages)
        {
            // This is one repository call per message, awaited in turn.
            var credit = await _creditRepository.GetByMessageId(message.Id);

            var messageDetails = new GetMessageDetailsDto
            {
                Message = _mapper.Map<GetMessageDto>(message),
                Credit = _mapper.Map<GetCreditDto>(credit) ?? new GetCreditDto()
            };
            detailedMessages.Add(messageDetails);
        }

        return detailedMessages;
    }

    /// <summary>
    /// A missing bot gives an empty display name instead of an error.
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
