/*
 * Holds the model connection and sampling values of a bot as a value object built only through
 * Create. Its constructor runs CheckPolicies once all fields are set. The checks demand a
 * non-blank model name and a non-blank ApiKey; the endpoint and the sampling values are stored
 * without any check.
 */
using SeldeLia.DevKit.Core.Extensions.StringExtensions;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// The model a bot talks to and its sampling values. ApiKey holds the encrypted key; a model name and
/// a key are required.
/// </summary>
public record LLMParameters : BaseValueObject
{
    /// <summary>
    /// The constructor is private, so every instance has passed both checks. The key is stored
    /// exactly as passed in; nothing here encrypts or decrypts it.
    /// </summary>
    private LLMParameters(string apiKey, AIChatProvider provider, string modelName, string endpoint,
        int? maxOutputTokens, float? temperature, float? topP, float? frequencyPenalty, float? presencePenalty, int? topK)
    {
        ApiKey = apiKey;
        Provider = provider;
        ModelName = modelName;
        Endpoint = endpoint;
        MaxOutputTokens = maxOutputTokens;
        Temperature = temperature;
        TopP = topP;
        FrequencyPenalty = frequencyPenalty;
        PresencePenalty = presencePenalty;
        TopK = topK;

        CheckPolicies();
    }

    public string ApiKey { get; private set; }
    public AIChatProvider Provider { get; private set; }
    public string ModelName { get; private set; }
    public string Endpoint { get; private set; }
    public int? MaxOutputTokens { get; private set; }
    public float? Temperature { get; private set; }
    public float? TopP { get; private set; }
    public float? FrequencyPenalty { get; private set; }
    public float? PresencePenalty { get; private set; }
    public int? TopK { get; private set; }

    /// <summary>
    /// The sampling values left out stay null, so each provider applies its own defaults.
    /// </summary>
    public static LLMParameters Create(string encryptedApiKey, AIChatProvider provider, string modelName, string endpoint,
        int? maxOutputTokens = null, float? temperature = null, float? topP = null,
        float? frequencyPenalty = null, float? presencePenalty = null, int? topK = null)
        => new(encryptedApiKey, provider, modelName, endpoint, maxOutputTokens, temperature, topP,
               frequencyPenalty, presencePenalty, topK);

    /// <summary>
    /// Whitespace-only text counts as missing, so a model name of "  " throws ModelNameIsRequired.
    /// The model name is checked first, so when both values are blank only that error is raised.
    /// </summary>
    protected override void CheckPolicies()
    {
        if (ModelName.IsNullOrEmptyOrWhiteSpace())
            throw BotExceptions.ModelNameIsRequired();
        if (ApiKey.IsNullOrEmptyOrWhiteSpace())
            throw BotExceptions.ApiKeyIsRequired();
    }
}
