/*
 * Record of a bot's model-call settings: prompt, provider, model, optional endpoint and API key,
 * and nullable sampling values such as temperature, top-p, top-k and the two penalties.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Core.Attributes;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Bots;

public record GetLLMParametersDto
{
    public string? Prompt { get; set; }

    /// <summary>
    /// ApiKey is tagged DoNotLog, as it is in CreateBotDto.
    /// </summary>
    [DoNotLog]
    public string? ApiKey { get; set; }

    public AIChatProvider Provider { get; set; }

    public string? ModelName { get; set; }
    public float? Temperature { get; set; }
    public string? Endpoint { get; set; }
    public float? TopP { get; set; }
    public float? FrequencyPenalty { get; set; }
    public float? PresencePenalty { get; set; }
    public int? MaxOutputTokens { get; set; }
    public int? TopK { get; set; }
}
