/*
 * Converts a token count to credits using the input or output rate, rounding up to the next
 * hundredth of a credit.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.Domain.Exceptions;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services
{
    public class CreditCalculator : ICreditCalculator
    {
        public decimal CalculateCredits(int totalTokens, TokenType tokenType, int inputTokensPerCredit, int outputTokensPerCredit)
        {
            var tokensPerCredit = tokenType == TokenType.Input ? inputTokensPerCredit : outputTokensPerCredit;

            // Zero and negative rates are rejected before the division.
            if (tokensPerCredit <= 0)
                throw new DomainException("Invalid tokens per credit configuration.");

            // For example, 1501 tokens at 1000 per credit gives 150.1 hundredths, which rounds up
            // to 151, so 1.51 credits.
            var credit = Math.Ceiling((decimal)totalTokens / tokensPerCredit * 100) / 100;

            if (credit == 0 && totalTokens > 0)
                credit = 0.01m;

            return credit;
        }
    }
}
