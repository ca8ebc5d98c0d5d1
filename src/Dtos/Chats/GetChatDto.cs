/*
 * Read model of one chat. It carries the bot and the user both as ids and as readable names, along
 * with a preview, the message count, the authentication state and metadata, plus the entity fields
 * from GetEntityDto.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Contracts.Dtos;
using System.Collections.Generic;



namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;
public class GetChatDto : GetEntityDto
{
    public string BotId { get; set; }

    public string BotDisplayName { get; set; }

    public string UserId { get; set; }

    public string UserEmail { get; set; }

    public string Preview { get; set; }

    public int MessagesCount { get; set; }

    public UserAuthenticationState AuthenticationState { get; set; }

    public Dictionary<string, string> Metadata { get; set; }
}
