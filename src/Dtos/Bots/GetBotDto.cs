/*
 * Full bot read model: names, the linked embedding, credit pricing, nested access-control and
 * LLM-parameter records, prompts, and counts of users, chats and messages.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public class GetBotDto : GetEntityDto
{
    /// <summary>
    /// The constructor creates the two nested records and an empty prompt list, so a new instance
    /// never holds null in these properties.
    /// </summary>
    public GetBotDto()
    {
        Prompts = [];
        AccessControl = new GetAccessControlDto();
        LLMParameters = new GetLLMParametersDto();
    }

    public string? DisplayName { get; set; }
    public string? SystemName { get; set; }
    public string? EmbeddingId { get; set; }
    public string? EmbeddingDisplayName { get; set; }
    public int InputTokensPerCredit { get; set; }
    public int OutputTokensPerCredit { get; set; }
    /// <summary>
    /// CreditsPerRequest is nullable, unlike the two per-token rates above.
    /// </summary>
    public decimal? CreditsPerRequest { get; set; }

    public GetAccessControlDto AccessControl { get; set; }
    public GetLLMParametersDto LLMParameters { get; set; }
    public IEnumerable<GetPromptDto> Prompts { get; set; }
    public long UsersCount { get; set; }
    public long ChatsCount { get; set; }
    public long MessagesCount { get; set; }
    public BotType BotType { get; set; }
}
