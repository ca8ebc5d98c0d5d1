/*
 * Compact bot summary that adds names, an embedding id and the bot type to GetEntityDto's shared
 * fields.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public class GetBotBasicInfoDto : GetEntityDto
{
    public string? DisplayName { get; set; }
    public string? SystemName { get; set; }
    public string? EmbeddingId { get; set; }
    public BotType BotType { get; set; }
}
