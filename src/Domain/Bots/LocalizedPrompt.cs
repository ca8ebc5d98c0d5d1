/*
 * Holds one culture's title, content and token count for a prompt, with private setters so values
 * are set only at construction. The private constructor runs CheckPolicies, so every instance made
 * through Create has non-blank title, content and culture; Tokens is not checked.
 */
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public record LocalizedPrompt : BaseValueObject
{
    private LocalizedPrompt(string title, string content, string culture, int tokens)
    {
        Title = title;
        Content = content;
        Culture = culture;
        Tokens = tokens;

        CheckPolicies();
    }

    public string Title { get; private set; }
    public string Content { get; private set; }
    public int Tokens { get; private set; }
    public string Culture { get; private set; }

    public static LocalizedPrompt Create(string title, string content, string culture, int tokens)
    {
        return new LocalizedPrompt(title, content, culture, tokens);
    }

    /// <summary>
    /// Checks run in the order title, content, culture, so the first blank field decides which
    /// exception is thrown.
    /// </summary>
    protected override void CheckPolicies()
    {
        if (Title.IsNullOrEmptyOrWhiteSpace())
            throw BotExceptions.PromptTitleIsRequired();
        if (Content.IsNullOrEmptyOrWhiteSpace())
            throw BotExceptions.PromptContentIsRequired();
        if (Culture.IsNullOrEmptyOrWhiteSpace())
            throw BotExceptions.PromptCultureIsRequired();
    }
}
