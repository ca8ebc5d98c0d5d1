/*
 * Holds a settings record tied to a user id and a bot id, with theme, language and a chat-review
 * flag, on top of the base entity DTO fields.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Settings;

public class GetSettingDto : GetEntityDto
{
    public string UserId { get; set; }
    public string BotId { get; set; }
    public ApplicationTheme Theme { get; set; }
    public string Language { get; set; }
    public bool AllowChatReview { get; set; }
}
