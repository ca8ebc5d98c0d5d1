using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.AddMessage
{
    /// <summary>
    /// Represents a request to add a message to a chat.
    /// </summary>
    internal class AddMessageRequest : BaseCommand
    {
        /// <summary>
        /// Metadata and attachments default to null rather than empty lists, so readers must handle
        /// null for both.
        /// </summary>
        public AddMessageRequest(string chatId, string content, MessageSender sender, Dictionary<string, string> metadata = null, List<string> attachments = null)
        {
            // The lists are assigned as passed in, so a caller that still holds them can change
            // them after the request is built.
            ChatId = chatId;
            Content = content;
            Sender = sender;
            Metadata = metadata;
            AttachmentsBase64 = attachments;
        }

        /// <summary>
        /// Gets the content of the message.
        /// </summary>
        [DoNotLog]
        [Display(Name = nameof(AIChatBotResource.Content), ResourceType = typeof(AIChatBotResource))]
        public string Content { get; }

        /// <summary>
        /// Gets the ID of the chat to which the message belongs.
        /// </summary>
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string ChatId { get; }

        /// <summary>
        /// Gets the sender of the message.
        /// </summary>
        public MessageSender Sender { get; }

        /// <summary>
        /// Gets the metadata of the message.
        /// </summary>
        [Display(Name = nameof(AIChatBotResource.Metadata), ResourceType = typeof(AIChatBotResource))]
        public Dictionary<string, string> Metadata { get; }

        /// <summary>
        /// Each entry is a base64-encoded attachment; they are kept out of logs, as the content is,
        /// because they can be large or private.
        /// </summary>
        [DoNotLog]
        [Display(Name = nameof(AIChatBotResource.Attachments), ResourceType = typeof(AIChatBotResource))]
        public List<string> AttachmentsBase64 { get; }

    }
}
