/*
 * Carries the token counts for one chat message to the credit-charging handler, with the ids of
 * the message, chat, bot and user it belongs to. Values are set once in the constructor, except
 * TokenType, which has a public setter.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using System.ComponentModel.DataAnnotations;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.UseCredit;

internal class UseCreditRequest : BaseCommand
{
    /// <summary>
    /// The int parameters come in the order message, prompt, history, embedding tokens. Positional
    /// callers must keep that order, because swapping two counts still compiles.
    /// </summary>
    public UseCreditRequest(string messageId,
        string chatId,
        string botId,
        string userId,
        int messageTokens,
        int promptTokens,
        int historyTokens,
        int embeddingTokens,
        TokenType tokenType)
    {
        MessageId = messageId;
        ChatId = chatId;
        UserId = userId;
        BotId = botId;
        MessageTokens = messageTokens;
        PromptTokens = promptTokens;
        HistoryTokens = historyTokens;
        EmbeddingTokens = embeddingTokens;
        TokenType = tokenType;
    }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string ChatId { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string UserId { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string MessageId { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public string BotId { get; }

    /// <summary>
    /// Required on an int is met by any value, zero and negatives included, because an int always
    /// holds a value. No range is enforced on the four token counts.
    /// </summary>
    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int MessageTokens { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int PromptTokens { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int HistoryTokens { get; }

    [Required(ErrorMessageResourceName = nameof(CoreResource.Required), ErrorMessageResourceType = typeof(CoreResource))]
    public int EmbeddingTokens { get; }
    /// <summary>
    /// The handler uses this to choose input or output pricing. When the bot has a per-request
    /// price, it also decides between a zero charge and the fixed amount.
    /// </summary>
    public TokenType TokenType { get; set; }
}
