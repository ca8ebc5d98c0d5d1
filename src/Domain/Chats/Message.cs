using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Represents a chat message entity.
/// </summary>
public class Message : Entity {

    /// <summary>
    /// Validation runs last, after every collection is set, so a thrown exception never leaves a
    /// half-built message escaping construction.
    /// </summary>
    private Message(string content, MessageSender sender, Dictionary<string, string> metadata, IEnumerable<Attachment> attachments) : base() {
        Content = content;
        Sender = sender;
        Prompts = [];
        EmbeddingContexts = [];
        // A null metadata argument becomes an empty dictionary; a non-null one is kept by
        // reference, not copied.
        Metadata = metadata ?? [];
        // The attachments are copied into a new list, so later changes to the caller's sequence do
        // not reach this message.
        Attachments = attachments?.ToList() ?? [];
        CheckPolicies();
    }

    /// <summary>
    /// Gets the message content.
    /// </summary>
    public string Content { get; private set; }

    /// <summary>
    /// Gets the message sender, a user or the bot.
    /// </summary>
    public MessageSender Sender { get; private set; }

    /// <summary>
    /// Gets the list of prompts.
    /// </summary>
    public List<string> Prompts { get; private set; }

    /// <summary>
    /// Gets the list of embedding contexts.
    /// </summary>
    public List<EmbeddingContext> EmbeddingContexts { get; private set; }

    /// <summary>
    /// Gets the message metadata.
    /// </summary>
    public Dictionary<string, string> Metadata { get; private set; }

    /// <summary>
    /// Gets the list of attachments.
    /// </summary>
    public List<Attachment> Attachments { get; private set; }

    public static Message Add(string content, MessageSender sender, Dictionary<string, string> metadata = default, IEnumerable<Attachment> attachments = default) {
        return new Message(content, sender, metadata!, attachments!);
    }

    /// <summary>
    /// This replaces the existing prompts rather than appending, and a null argument throws before
    /// any change.
    /// </summary>
    public void AddPrompts(IEnumerable<string> prompts) {
        Prompts = prompts.ToList();
    }

    public void AddEmbeddingContexts(IEnumerable<EmbeddingContext> embeddingContexts) {
        EmbeddingContexts = embeddingContexts.ToList();
    }

    public bool IsUserMessage() {
        return Sender is MessageSender.User;
    }

    private void CheckPolicies() {
        // Content made only of whitespace is rejected as well as null or empty.
        if (Content.IsNullOrEmptyOrWhiteSpace()) {
            throw ChatExceptions.ContentIsRequired();
        }
    }
}
