/*
 * Pairs the text of a retrieved passage with its score. Create calls the constructor, which
 * rejects content that is null, empty or whitespace-only.
 */
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Chats;

/// <summary>
/// A knowledge-base passage retrieved for a message, with its similarity score.
/// </summary>
public record EmbeddingContext : BaseValueObject
{
    private EmbeddingContext(string content, float score)
    {
        Content = content;
        Score = score;

        CheckPolicies();
    }

    public string Content { get; private set; }
    public float Score { get; private set; }

    public static EmbeddingContext Create(string content, float score) => new(content, score);

    /// <summary>
    /// Score accepts any float, including zero and negative values; only the content is checked.
    /// </summary>
    protected override void CheckPolicies()
    {
        if (Content.IsNullOrEmptyOrWhiteSpace())
            throw ChatExceptions.ContentIsRequired();
    }
}
