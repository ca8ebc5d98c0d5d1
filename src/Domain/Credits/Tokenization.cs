/*
 * Records the token counts of one side of an exchange, split by source. Create is the only way to
 * build one, and validation runs once all the counts are set.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

/// <summary>
/// Token counts of one side of an exchange, split by source; no count may be negative.
/// </summary>
public record Tokenization : BaseValueObject
{
    private Tokenization(TokenType tokenType, int messageTokens, int historyTokens, int promptTokens, int embeddingTokens)
    {
        TokenType = tokenType;
        MessageTokens = messageTokens;
        HistoryTokens = historyTokens;
        PromptTokens = promptTokens;
        EmbeddingTokens = embeddingTokens;

        CheckPolicies();
    }

    public TokenType TokenType { get; private set; }
    public int MessageTokens { get; private set; }
    public int HistoryTokens { get; private set; }
    public int PromptTokens { get; private set; }
    public int EmbeddingTokens { get; private set; }

    public static Tokenization Create(TokenType tokenType, int messageTokens, int historyTokens, int promptTokens, int embeddingTokens)
        => new(tokenType, messageTokens, historyTokens, promptTokens, embeddingTokens);

    /// <summary>
    /// A single combined check covers all four counts, so any negative count throws the same
    /// TokensMinRangeIsInvalid(0) and the error does not say which count failed. Zero is allowed,
    /// as in Create(TokenType.Input, 0, 0, 0, 0). TokenType is not checked.
    /// </summary>
    protected override void CheckPolicies()
    {
        if (MessageTokens < 0 || HistoryTokens < 0 || PromptTokens < 0 || EmbeddingTokens < 0)
            throw ChatExceptions.TokensMinRangeIsInvalid(0);
    }
}
