using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdatePrompt
{
    /// <summary>
    /// Represents a request to update a prompt.
    /// </summary>
    internal class UpdatePromptRequest : BaseCommand
    {
        /// <summary>
        /// Every field of the prompt is passed in, so this request replaces the whole prompt rather
        /// than patching single fields.
        /// </summary>
        public UpdatePromptRequest(string botId, string promptId, string content, PromptType type, string title, string systemName, int order, PromptStatus status)
        {
            BotId = botId;
            PromptId = promptId;
            Content = content;
            Type = type;
            Title = title;
            SystemName = systemName;
            // Order is a value type, so Required on it can never fail; an omitted order arrives as
            // 0.
            Order = order;
            // Type and Status are enums with no Required attribute, so an omitted value becomes
            // the enum's zero member.
            Status = status;
        }

        /// <summary>
        /// Gets the ID of the bot.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.BotId), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string BotId { get; }

        /// <summary>
        /// Gets the ID of the prompt.
        /// </summary>
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string PromptId { get; }

        /// <summary>
        /// Gets the content of the prompt.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.Prompt_Content), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        [DoNotLog]
        public string Content { get; }

        /// <summary>
        /// Gets the title of the prompt.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.Prompt_Title), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string Title { get; }

        /// <summary>
        /// Gets the system name of the prompt.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.SystemName), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string SystemName { get; }

        /// <summary>
        /// Gets the order of the prompt.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.Prompt_Order), ResourceType = typeof(AIChatBotResource))]
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public int Order { get; }

        /// <summary>
        /// Gets the type of the prompt.
        /// </summary>
        public PromptType Type { get; }

        /// <summary>
        /// Gets the status of the prompt.
        /// </summary>
        public PromptStatus Status { get; }

    }
}
