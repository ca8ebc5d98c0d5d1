using System.Collections.Generic;
using System.Threading.Tasks;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.AddMessage;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.AddMessageContexts;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.CreateChat;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChat;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChatDetails;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChatInsightByDay;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetMessages;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.SearchChats;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.SearchUserChats;
using SeldeLia.DevKit.AIChatBot.UseCases.Chats.UpdateChatMetadata;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;
using System.Threading;

namespace SeldeLia.DevKit.AIChatBot.Services.Chats;

/// <summary>
/// Holds no state beyond the dispatcher handed to its base class. Every method maps its arguments
/// onto one request object and returns the dispatcher's result unchanged, so any checks or storage
/// happen in the request handlers, not here.
/// </summary>
internal class ChatService : ApplicationService, IChatService, IInternalChatService
{
    /// <summary>
    /// The dispatcher is passed straight to ApplicationService, and the methods below reach it as
    /// _requestDispatcher.
    /// </summary>
    public ChatService(IRequestDispatcher requestDispatcher)
        : base(requestDispatcher) { }

    public async Task<Result<CommandResult>> SendUserMessage(SendMessageDto input, CancellationToken cancellationToken = default)
    {
        // The sender is fixed as User, so callers cannot choose the message's origin. The DTO's
        // fields are read directly, so a null input throws before anything is dispatched.
        return await _requestDispatcher.SendCommand(new AddMessageRequest(input.ChatId, input.Content, MessageSender.User, input.Metadata, input.AttachmentsBase64), cancellationToken);
    }

    public async Task<Result<CommandResult>> AddBotMessage(SendMessageDto input, CancellationToken cancellationToken = default)
    {
        // This matches SendUserMessage except that the sender is Bot. Both share
        // AddMessageRequest, so a change to its constructor affects both paths.
        return await _requestDispatcher.SendCommand(new AddMessageRequest(input.ChatId, input.Content, MessageSender.Bot, input.Metadata, input.AttachmentsBase64), cancellationToken);
    }

    public async Task<Result<CommandResult>> AddMessageContexts(string chatId, string messageId, IEnumerable<string> prompts, IEnumerable<GetEmbeddingContextDto> embeddingContexts, CancellationToken cancellationToken = default)
    {
        // Both sequences are passed on as given and are not enumerated here.
        return await _requestDispatcher.SendCommand(new AddMessageContextsRequest(chatId, messageId, prompts, embeddingContexts), cancellationToken);
    }

    public async Task<Result<CommandResult>> CreateChat(CreateChatDto input)
    {
        // Unlike the other commands, CreateChat takes no cancellation token, so this command is
        // sent without one.
        return await _requestDispatcher.SendCommand(new CreateChatRequest(input.BotId, input.UserId, input.FirstMessageContent, input.AuthenticationState, input.Metadata));
    }

    public async Task<Result<CommandResult>> UpdateChatMetadata(UpdateChatMetadataDto input, CancellationToken cancellationToken = default)
    {
        return await _requestDispatcher.SendCommand(new UpdateChatMetadataRequest(input.ChatId, input.Metadata), cancellationToken);
    }

    public async Task<Result<GetChatDto>> GetChat(string id)
    {
        // Queries go through SendQuery and return data DTOs rather than a CommandResult. Like
        // GetChatDetails and the methods below it, this method accepts no cancellation token.
        return await _requestDispatcher.SendQuery(new GetChatRequest(id));
    }

    public async Task<Result<GetChatDetailsDto>> GetChatDetails(string id)
    {
        return await _requestDispatcher.SendQuery(new GetChatDetailsRequest(id));
    }

    public async Task<Result<IEnumerable<GetMessageDto>>> GetChatMessages(string chatId, string userId)
    {
        // The user id is forwarded together with the chat id, so the handler receives both.
        return await _requestDispatcher.SendQuery(new GetMessagesRequest(chatId, userId));
    }

    public async Task<Result<IEnumerable<GetChatDto>>> SearchUserChats(SearchUserChatInputDto input)
    {
        return await _requestDispatcher.SendQuery(new SearchUserChatsRequest(input.UserId, input.BotId, input.Term));
    }

    public async Task<Result<SearchOutputDto<GetChatDto>>> SearchChats(SearchChatsInputDto input)
    {
        // The request's arguments are positional, so their order must match the constructor's
        // parameter order. Two fields of the same type would still compile if swapped.
        return await _requestDispatcher.SendQuery(new SearchChatsRequest(input.Term, input.BotId, input.RecordsPerPage, input.PageNumber, input.SortOrder, input.FromDateTime, input.ToDateTime));
    }

    public async Task<Result<IEnumerable<GetChatInsightByDayDto>>> GetChatInsightByDay(SearchChatInsightInputDto input)
    {
        // The same positional-order rule applies here: the user, bot and date bounds must line up
        // with GetChatInsightByDayRequest's parameters.
        return await _requestDispatcher.SendQuery(new GetChatInsightByDayRequest(input.UserId, input.BotId, input.FromDateTime, input.ToDateTime));
    }
}
