/*
 * Counts tokens with the gpt-4o Tiktoken encoding, built once per instance. Content rejected by
 * the IsNullOrEmptyOrWhiteSpace check counts as 0 without reaching the tokenizer.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.Core.Extensions.StringExtensions;
using Microsoft.ML.Tokenizers;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services;

public class TokenCalculator : ITokenCalculator
{
    private readonly Tokenizer _tokenizer;

    public TokenCalculator()
    {
        _tokenizer = TiktokenTokenizer.CreateForModel("gpt-4o");
    }

    public int CalculateTokens(string content)
    {
        if (content.IsNullOrEmptyOrWhiteSpace())
            return 0;

        return _tokenizer.CountTokens(content);
    }
}
