using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

/// <summary>
/// What a usage credit was spent on: the chat, the message and its token counts.
/// </summary>
public record CreditUsage : BaseValueObject
{
    private CreditUsage(string chatId, string messageId, Tokenization tokenization)
    {
        ChatId = chatId;
        MessageId = messageId;
        Tokenization = tokenization;

        CheckPolicies();
    }

    public string ChatId { get; private set; }
    public string MessageId { get; private set; }
    public Tokenization Tokenization { get; private set; }

    public static CreditUsage Create(string chatId, string messageId, Tokenization tokenization) => new(chatId, messageId, tokenization);

    /// <summary>
    /// The empty usage of purchases and free grants.
    /// </summary>
    public static CreditUsage CreateDefault() => new(string.Empty, string.Empty, Tokenization.Create(TokenType.Input, 0, 0, 0, 0));

    protected override void CheckPolicies()
    {
        // no policies
    }
}
