using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// Represents a chat in the AI ChatBot, containing messages and authentication state.
/// </summary>
public sealed class Chat : AggregateRoot
{
    private Chat(
        string? botId,
        string? userId,
        string? preview,
        UserAuthenticationState authenticationState,
        Dictionary<string, string>? metadata)
    {
        // Null arguments are accepted here on purpose; CheckPolicies below rejects a null, empty
        // or whitespace-only BotId, UserId or Preview by throwing.
        BotId = botId!;
        UserId = userId!;
        Messages = new List<Message>();
        Preview = preview!;
        AuthenticationState = authenticationState;
        Metadata = metadata ?? new Dictionary<string, string>();

        // Runs before the event and change tracking, so a chat that fails validation never raises
        // ChatCreated.
        CheckPolicies();

        AddDomainEvent(new ChatCreated(Id, BotId, UserId, AuthenticationState, Metadata));

        TrackChange("ChatCreated");
    }

    /// <summary>
    /// Gets the bot identifier associated with this chat.
    /// </summary>
    public string BotId { get; private set; }

    /// <summary>
    /// Gets the user identifier associated with this chat.
    /// </summary>
    public string UserId { get; private set; }

    /// <summary>
    /// Gets the authentication state of the user in this chat.
    /// </summary>
    public UserAuthenticationState AuthenticationState { get; private set; }

    /// <summary>
    /// Gets a preview of the chat, typically the first message or a summary.
    /// </summary>
    public string Preview { get; private set; }

    /// <summary>
    /// Gets the collection of messages in this chat.
    /// </summary>
    public List<Message> Messages { get; private set; }

    /// <summary>
    /// Gets the metadata associated with this chat.
    /// </summary>
    public Dictionary<string, string> Metadata { get; private set; }

    /// <summary>
    /// Creates a new chat instance with the specified parameters.
    /// </summary>
    /// <param name="botId"><see cref="string"/> representing the bot identifier.</param>
    /// <param name="userId"><see cref="string"/> representing the user identifier.</param>
    /// <param name="firstMessage"><see cref="string"/> representing the first message in the chat.</param>
    /// <param name="authenticationState"><see cref="UserAuthenticationState"/> representing the user's authentication state.</param>
    /// <param name="metadata">Optional <see cref="Dictionary{TKey,TValue}"/> containing metadata for the chat.</param>
    /// <returns><see cref="Chat"/> instance created with the specified parameters.</returns>
    public static Chat Create(
        string? botId,
        string? userId,
        string? firstMessage,
        UserAuthenticationState authenticationState,
        Dictionary<string, string>? metadata = null)
    {
        // An empty or whitespace-only first message yields an empty preview, which CheckPolicies
        // rejects. A chat therefore cannot be created without a first message that has visible
        // text.
        var preview = GetPreview(firstMessage!);
        return new Chat(botId, userId, preview, authenticationState, metadata);
    }

    /// <summary>
    /// Adds a new message to the chat.
    /// </summary>
    /// <param name="content"><see cref="string"/> representing the message content.</param>
    /// <param name="sender"><see cref="MessageSender"/> representing the sender of the message (user or bot).</param>
    /// <param name="metadata">Optional <see cref="Dictionary{TKey,TValue}"/> containing metadata for the message.</param>
    /// <param name="attachments">Optional <see cref="IEnumerable{Attachment}"/> containing attachments for the message.</param>
    /// <returns><see cref="Message"/> instance added to the chat.</returns>
    public Message AddMessage(
        string? content,
        MessageSender sender,
        Dictionary<string, string>? metadata = null,
        IEnumerable<Attachment>? attachments = null)
    {
        var message = Message.Add(content, sender, metadata, attachments);
        Messages.Add(message);

        AddDomainEvent(new MessageAdded(
            message.Id, Id, BotId, UserId, message.Content, message.Sender, AuthenticationState, message.Metadata, message.Attachments));

        CheckPolicies();

        return message;
    }

    /// <summary>
    /// Adds prompts and embedding contexts to a specific message.
    /// </summary>
    /// <param name="messageId"><see cref="string"/> representing the message identifier.</param>
    /// <param name="prompts">A collection of prompt strings to add to the message.</param>
    /// <param name="embeddingContexts">A collection of embedding contexts to add to the message.</param>
    public void AddMessageContexts(string messageId, IEnumerable<string>? prompts, IEnumerable<EmbeddingContext>? embeddingContexts)
    {
        // An unknown message id is ignored without error, and no MessageContextsAdded event is
        // raised.
        var message = GetMessage(messageId);

        if (message is null)
        {
            return;
        }

        message.AddPrompts(prompts);
        message.AddEmbeddingContexts(embeddingContexts);

        AddDomainEvent(new MessageContextsAdded(Id, message.Id, BotId, UserId, AuthenticationState));
    }

    /// <summary>
    /// Gets a message by its identifier.
    /// </summary>
    /// <param name="messageId"><see cref="string"/> representing the message identifier.</param>
    /// <returns><see cref="Message"/> instance if found, otherwise null.</returns>
    public Message? GetMessage(string messageId)
    {
        return Messages.FirstOrDefault(m => m.Id == messageId);
    }

    /// <summary>
    /// Gets the history of messages in this chat.
    /// </summary>
    /// <param name="messageId"><see cref="string"/> representing the message identifier.</param>
    /// <returns><see cref="IEnumerable{T}"/> of <see cref="Message"/> representing the chat history.</returns>
    public IEnumerable<Message> GetHistoryForMessage(string messageId)
    {
        var message = GetMessage(messageId);
        if (message is null)
        {
            return Enumerable.Empty<Message>();
        }

        // Returns only the other messages created at or before the given message, newest first.
        // The given message itself is left out; an unknown message has no history.
        return Messages
            .Where(m => m.Id != message.Id && m.CreationTime.DateTime <= message.CreationTime.DateTime)
            .OrderByDescending(m => m.CreationTime.DateTime);
    }

    /// <summary>
    /// Updates the metadata of the chat.
    /// </summary>
    /// <param name="metadata">Optional <see cref="Dictionary{TKey,TValue}"/> containing metadata for the chat.</param>
    public void UpdateMetadata(Dictionary<string, string>? metadata)
    {
        // Replaces the whole dictionary rather than merging into it. Passing null clears all
        // metadata.
        Metadata = metadata ?? new Dictionary<string, string>();

        UpdateModificationTime();
        TrackChange("UpdateMetadata");
    }

    /// <inheritdoc />
    protected override void CheckInvariants()
    {
    }

    /// <summary>
    /// Builds a single-line preview capped at 25 characters plus a marker. For example, "Hello
    /// world. This is a long first message" becomes "Hello world. This is a lo ...".
    /// </summary>
    private static string GetPreview(string firstMessage)
    {
        // Line breaks become spaces so the preview stays on one line. An empty input maps to "",
        // which CheckPolicies later rejects.
        var preview = string.IsNullOrEmpty(firstMessage) ? "" : firstMessage
            .Replace("\r", " ")
            .Replace("\n", " ")
            .Replace(Environment.NewLine, " ")
            .Trim();

        if (preview.Length > 25)
        {
            preview = preview[..25].Trim();
            // Trailing dots are removed before the marker is added, so a cut that ends in "." does
            // not produce "....".
            preview = preview.TrimEnd('.') + " ...";
        }

        return preview;
    }

    /// <summary>
    /// Checks the required fields. It runs on creation and again after each added message.
    /// </summary>
    private void CheckPolicies()
    {
        if (BotId.IsNullOrEmptyOrWhiteSpace())
        {
            throw ChatExceptions.BotIdIsRequired();
        }

        if (UserId.IsNullOrEmptyOrWhiteSpace())
        {
            throw ChatExceptions.UserIdIsRequired();
        }

        if (Preview.IsNullOrEmptyOrWhiteSpace())
        {
            throw ChatExceptions.PreviewIsRequired();
        }
    }
}
