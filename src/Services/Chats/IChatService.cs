/*
 * Covers the chat lifecycle for callers. It creates chats, sends user messages, updates chat
 * metadata, and reads a chat, its details and its messages. It also searches a user's chats or all
 * chats with paged output, and reports insights per day. Each result is wrapped in a Result, and
 * the calls that write messages or metadata accept a cancellation token.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Chats;

public interface IChatService
{
    Task<Result<CommandResult>> CreateChat(CreateChatDto input);

    Task<Result<CommandResult>> SendUserMessage(SendMessageDto input, CancellationToken cancellationToken = default);

    Task<Result<CommandResult>> UpdateChatMetadata(UpdateChatMetadataDto input, CancellationToken cancellationToken = default);

    Task<Result<GetChatDto>> GetChat(string id);

    Task<Result<GetChatDetailsDto>> GetChatDetails(string id);

    Task<Result<IEnumerable<GetChatDto>>> SearchUserChats(SearchUserChatInputDto input);

    Task<Result<IEnumerable<GetMessageDto>>> GetChatMessages(string chatId, string userId);

    Task<Result<SearchOutputDto<GetChatDto>>> SearchChats(SearchChatsInputDto input);

    Task<Result<IEnumerable<GetChatInsightByDayDto>>> GetChatInsightByDay(SearchChatInsightInputDto input);
}

/// <summary>
/// Kept apart from the public chat service, this adds bot replies and records the prompts and
/// embedding contexts used for a given message.
/// </summary>
public interface IInternalChatService
{
    Task<Result<CommandResult>> AddBotMessage(SendMessageDto input, CancellationToken cancellationToken = default);

    Task<Result<CommandResult>> AddMessageContexts(string chatId, string messageId, IEnumerable<string> prompts, IEnumerable<GetEmbeddingContextDto> embeddingContexts, CancellationToken cancellationToken = default);
}
