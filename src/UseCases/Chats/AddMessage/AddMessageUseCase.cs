using SeldeLia.DevKit.AIChatBot.UseCases.Credits.GrantFreeCredit;
using SeldeLia.DevKit.Contracts.Models;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.AddMessage;

/// <summary>
/// Adds a user's or the bot's message to a chat, with its attachments stored in the platform's file
/// store, and publishes the chat's events once the chat is saved. A user message must first pass the
/// bot's access control.
/// </summary>
internal class AddMessageUseCase(
    IChatRepository chatRepository,
    IBotRepository botRepository,
    ICreditRepository creditRepository,
    ITokenCalculator tokenCalculator,
    IFileService fileService,
    ICulture culture,
    IRequestDispatcher requestDispatcher,
    ILogger<AddMessageUseCase> logger)
    : BaseCommandHandler(requestDispatcher, logger),
      IRequestHandler<AddMessageRequest, CommandResult>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly IBotRepository _botRepository = botRepository;
    private readonly ICreditRepository _creditRepository = creditRepository;
    private readonly ITokenCalculator _tokenCalculator = tokenCalculator;
    private readonly IFileService _fileService = fileService;
    private readonly ICulture _culture = culture;

    public async Task<CommandResult> Handle(AddMessageRequest request, CancellationToken cancellationToken)
    {
        var chat = await _chatRepository.GetByIdAsync(request.ChatId);
        if (chat is null)
        {
            throw AIChatBotExceptions.ChatNotFound(request.ChatId);
        }

        if (request.Sender == MessageSender.User)
        {
            var bot = await _botRepository.GetByIdAsync(chat.BotId) ?? throw AIChatBotExceptions.BotNotFound(chat.BotId);
            await EnsureUserCanSendMessage(bot, chat, request.Content, cancellationToken);
        }

        var attachments = await StoreAttachments(request.AttachmentsBase64);

        // The version is captured before the change, so a concurrent write to the chat fails this
        // save instead of being overwritten.
        var version = chat.Version;
        var message = chat.AddMessage(request.Content, request.Sender, request.Metadata, attachments);

        await _chatRepository.ConcurrencySafeUpdateAsync(chat, version);
        await PublishDomainEventsAsync(chat.GetDomainEvents(), cancellationToken);

        // The result carries the new message's id.
        return CommandResult.Create(Constants.EmptyString, message.Id);
    }

    /// <summary>
    /// The checks in order: the bot is active, the user is signed in when the bot requires it, the
    /// per-minute, per-hour and per-day limits (0 means none), credits when the bot requires them
    /// (the one-time free credit is granted first), and the input-token budget.
    /// </summary>
    private async Task EnsureUserCanSendMessage(Bot bot, Chat chat, string content, CancellationToken cancellationToken)
    {
        var accessControl = bot.AccessControl;

        if (accessControl.Status == BotAccessStatus.Inactive)
            throw AIChatBotExceptions.BotIsNotActive();

        if (accessControl.RequiresAuthentication && chat.AuthenticationState != UserAuthenticationState.Authenticated)
            throw AIChatBotExceptions.AuthenticationIsRequired();

        if (accessControl.MaxRequestsPerMinute > 0 &&
            await _chatRepository.CountUserChatsAndMessagesInLastMinute(chat.UserId, bot.Id) >= accessControl.MaxRequestsPerMinute)
            throw AIChatBotExceptions.MaxRequestsPerMinuteExceeded();

        if (accessControl.MaxRequestsPerHour > 0 &&
            await _chatRepository.CountUserChatsAndMessagesInLastHour(chat.UserId, bot.Id) >= accessControl.MaxRequestsPerHour)
            throw AIChatBotExceptions.MaxRequestsPerHourExceeded();

        if (accessControl.MaxRequestsPerDay > 0 &&
            await _chatRepository.CountUserChatsAndMessagesInLastDay(chat.UserId, bot.Id) >= accessControl.MaxRequestsPerDay)
            throw AIChatBotExceptions.MaxRequestsPerDayExceeded();

        if (accessControl.RequiresCredit)
        {
            await _requestDispatcher.SendCommand(new GrantFreeCreditRequest(chat.UserId), cancellationToken);
            if (await _creditRepository.GetUserCreditsAmount(chat.UserId) <= 0)
                throw AIChatBotExceptions.NotEnoughCredits();
        }

        if (accessControl.MaxInputTokens is not null)
        {
            var promptTokens = bot.GetLocalizedPrompts(_culture).Sum(p => p.Tokens);
            if (promptTokens + _tokenCalculator.CalculateTokens(content) > accessControl.MaxInputTokens)
                throw AIChatBotExceptions.MessageExceedsMaxInputTokens();
        }
    }

    /// <summary>
    /// Each base64 attachment is stored as a file; PNG, JPEG, GIF and WebP content is kept as an image.
    /// </summary>
    private async Task<List<Attachment>> StoreAttachments(List<string>? attachmentsBase64)
    {
        var attachments = new List<Attachment>();
        foreach (var base64 in attachmentsBase64 ?? [])
        {
            var bytes = Convert.FromBase64String(base64);
            var extension = bytes switch
            {
                [0x89, 0x50, 0x4E, 0x47, ..] => "png",
                [0xFF, 0xD8, 0xFF, ..] => "jpg",
                [0x47, 0x49, 0x46, ..] => "gif",
                [0x52, 0x49, 0x46, 0x46, _, _, _, _, 0x57, 0x45, 0x42, 0x50, ..] => "webp",
                _ => "bin"
            };
            var fileName = $"attachment-{attachments.Count + 1}.{extension}";
            var fileUrl = await _fileService.SaveBase64File(base64, fileName);
            attachments.Add(Attachment.Create(fileName, fileUrl, extension == "bin" ? FileType.Other : FileType.Image));
        }

        return attachments;
    }
}
