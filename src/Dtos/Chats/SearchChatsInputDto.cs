/*
 * Extends the shared search input with an optional bot id filter.
 */
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class SearchChatsInputDto : SearchInputDto
{
    public string? BotId { get; set; }
}
