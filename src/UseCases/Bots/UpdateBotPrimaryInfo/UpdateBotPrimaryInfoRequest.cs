using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdateBotPrimaryInfo
{
    /// <summary>
    /// Represents a request to update the primary information of a bot.
    /// </summary>
    internal class UpdateBotPrimaryInfoRequest : BaseCommand
    {
        /// <summary>
        /// Every setting is passed in, so the request replaces the bot's primary info as a whole;
        /// nullable sampling values let a caller leave a setting unset rather than forcing a
        /// number.
        /// </summary>
        public UpdateBotPrimaryInfoRequest(string id, string displayName, string systemName, int inputTokensPerCredit, int outputTokensPerCredit,
            string apiKey, string modelName, AIChatProvider provider, int? maxOutputTokens, float? temperature, float? topP,
            float? presencePenalty, float? frequencyPenalty, string endpoint, string embeddingId, int? topK, BotType botType, decimal? creditsPerRequest)
        {
            // The constructor assigns every parameter; a new parameter needs a matching assignment
            // here or its property stays at its default.
            Id = id;
            DisplayName = displayName;
            SystemName = systemName;
            // Token rates are plain ints, so Required can never fail on them; a missing rate
            // arrives as 0, and any division by it in pricing would fail.
            InputTokensPerCredit = inputTokensPerCredit;
            OutputTokensPerCredit = outputTokensPerCredit;
            // ApiKey is not required, so it may be null or empty, and it is kept out of logs
            // because it is a secret.
            ApiKey = apiKey;
            ModelName = modelName;
            Provider = provider;
            Temperature = temperature;
            TopP = topP;
            PresencePenalty = presencePenalty;
            FrequencyPenalty = frequencyPenalty;
            Endpoint = endpoint;
            MaxOutputTokens = maxOutputTokens;
            // EmbeddingId and Endpoint are optional; null means none is set.
            EmbeddingId = embeddingId;
            TopK = topK;
            // BotType is an enum, so Required cannot reject a missing value; it falls back to the
            // zero member.
            BotType = botType;
            // Credits per request is decimal, so fractional credits keep exact values; null means
            // no per-request charge is set.
            CreditsPerRequest = creditsPerRequest;
        }

        /// <summary>
        /// Gets the ID of the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.BotId), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string Id { get; }

        /// <summary>
        /// Gets the display name of the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.DisplayName), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string DisplayName { get; }

        /// <summary>
        /// Gets the system name of the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string SystemName { get; }

        /// <summary>
        /// Gets the input tokens per credit for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.InputTokensPerCredit), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public int InputTokensPerCredit { get; }

        /// <summary>
        /// Gets the output tokens per credit for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.OutputTokensPerCredit), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public int OutputTokensPerCredit { get; }

        /// <summary>
        /// Gets the API key for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.ApiKey), ResourceType = typeof(AIChatBotResource))]
        [DoNotLog]
        public string ApiKey { get; }

        /// <summary>
        /// Gets the model name for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.ModelName), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string ModelName { get; }

        /// <summary>
        /// Gets the maximum number of output tokens for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.MaxOutputTokens), ResourceType = typeof(AIChatBotResource))]
        public int? MaxOutputTokens { get; }

        /// <summary>
        /// Gets the endpoint for the bot.
        /// </summary>
        public string? Endpoint { get; }

        /// <summary>
        /// Gets the AI chat provider for the bot.
        /// </summary>
        public AIChatProvider Provider { get; }

        /// <summary>
        /// Gets the temperature for the bot.
        /// </summary>
        public float? Temperature { get; }

        /// <summary>
        /// Gets the top-p value for the bot.
        /// </summary>
        public float? TopP { get; }

        /// <summary>
        /// Gets the presence penalty for the bot.
        /// </summary>
        public float? PresencePenalty { get; }

        /// <summary>
        /// Gets the frequency penalty for the bot.
        /// </summary>
        public float? FrequencyPenalty { get; }

        /// <summary>
        /// Gets the TopK for the bot.
        /// </summary>
        public int? TopK { get; }

        /// <summary>
        /// Gets type for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.BotType), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public BotType BotType { get; }

        /// <summary>
        /// Gets the embedding model id.
        /// </summary>
        public string? EmbeddingId { get; }

        /// <summary>
        /// Gets credits per request for the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.CreditsPerRequest), ResourceType = typeof(AIChatBotResource))]
        public decimal? CreditsPerRequest { get; }
    }
}
