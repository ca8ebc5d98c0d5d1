using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Attributes;
using SeldeLia.DevKit.Core.Resources;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.AddMessageContexts
{
    /// <summary>
    /// Represents a request to add message contexts.
    /// </summary>
    internal class AddMessageContextsRequest : BaseCommand
    {
        /// <summary>
        /// Prompts and embedding contexts are stored as passed in; if a lazy sequence is given, it
        /// is enumerated again each time it is read.
        /// </summary>
        public AddMessageContextsRequest(string chatId, string messageId, IEnumerable<string> prompts, IEnumerable<GetEmbeddingContextDto> embeddingContexts)
        {           
            MessageId = messageId;
            Prompts = prompts;
            EmbeddingContexts = embeddingContexts;
            ChatId = chatId;
        }

        /// <summary>
        /// A message ID is only meaningful within its chat, so both are required to find the
        /// message.
        /// </summary>
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string ChatId { get; }

        /// <summary>
        /// Gets the ID of the message.
        /// </summary>
        [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
        public string MessageId { get; }

        /// <summary>
        /// Gets the prompts.
        /// </summary>
        [DoNotLog]
        public IEnumerable<string> Prompts { get; }

        /// <summary>
        /// Gets the embedding contexts.
        /// </summary>
        public IEnumerable<GetEmbeddingContextDto> EmbeddingContexts { get; }
    }
}
