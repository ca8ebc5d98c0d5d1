/*
 * Converts a token count into credits, using separate tokens-per-credit rates for input and for
 * output tokens.
 */
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public interface ICreditCalculator
{
    decimal CalculateCredits(int totalTokens, TokenType tokenType,
        int inputTokensPerCredit, int outputTokensPerCredit);
}
