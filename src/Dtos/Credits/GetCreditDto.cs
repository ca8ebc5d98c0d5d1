/*
 * Describes one credit transaction for a bot and a user, with an amount, a CreditTransactionType,
 * and nested purchase and usage details. Construction builds the whole graph: GetCreditDto creates
 * Purchase and Usage, which in turn create ExpireDateTime and Tokenization. A fresh instance
 * therefore has no null children at any level.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Credits;

public class GetCreditDto : GetEntityDto
{
    public GetCreditDto()
    {
        Purchase = new GetCreditPurchaseDto();
        Usage = new GetCreditUsageDto();
    }

    public string BotId { get; set; }

    public string BotDisplayName { get; set; }

    public string UserId { get; set; }

    public string UserEmail { get; set; }

    public decimal Amount { get; set; }

    public CreditTransactionType TransactionType { get; set; }

    public GetCreditPurchaseDto Purchase { get; set; }

    public GetCreditUsageDto Usage { get; set; }
}

public class GetCreditPurchaseDto
{
    public GetCreditPurchaseDto()
    {
        ExpireDateTime = new TimestampDto();
    }

    public string SubscriptionId { get; set; }
    public string OrderId { get; set; }
    public string PlanId { get; set; }
    public string PlanDisplayName { get; set; }
    public TimestampDto ExpireDateTime { get; set; }
}

public class GetCreditUsageDto
{
    public GetCreditUsageDto()
    {
        Tokenization = new GetTokenizationDto();
    }

    public string ChatId { get; set; }
    public string MessageId { get; set; }
    public GetTokenizationDto Tokenization { get; set; }
}

/// <summary>
/// Splits a token count by source into message, history, prompt and embedding tokens, tagged with a
/// TokenType.
/// </summary>
public class GetTokenizationDto
{
    public TokenType TokenType { get; set; }
    public int MessageTokens { get; set; }
    public int HistoryTokens { get; set; }
    public int PromptTokens { get; set; }
    public int EmbeddingTokens { get; set; }
}
