/*
 * Prompt entity with a validated system name, an order, a type and a status, keeping one
 * LocalizedPrompt per culture in Localizations. Create and Update take an ICulture and write the
 * localization for its current culture name, with Update replacing any existing entry for that
 * culture. GetLocalizedPrompt reads back with a fallback from the current culture to the default
 * culture to the first stored entry.
 */
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;
using SeldeLia.DevKit.Domain.Services;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

public class Prompt : Entity
{
    /// <summary>
    /// Starts with an empty list; CheckPolicies only validates SystemName, so construction succeeds
    /// before any localization exists.
    /// </summary>
    private Prompt(PromptType type, string systemName, int order, PromptStatus status)
    {
        Type = type;
        SystemName = systemName;
        Order = order;
        Status = status;
        Localizations = new List<LocalizedPrompt>();

        CheckPolicies();
    }

    public string SystemName { get; private set; }
    public int Order { get; private set; }
    public PromptType Type { get; private set; }
    public PromptStatus Status { get; private set; }
    public List<LocalizedPrompt> Localizations { get; private set; }

    public static Prompt Create(ICulture culture, string content, PromptType type, string title, string systemName,
        int order, PromptStatus status, int tokens)
    {
        var prompt = new Prompt(type, systemName, order, status);

        var currentCulture = culture.GetCurrentCultureName();
        var localizedPrompt = LocalizedPrompt.Create(title, content, currentCulture, tokens);
        prompt.Localizations.Add(localizedPrompt);

        prompt.CheckPolicies();

        return prompt;
    }

    /// <summary>
    /// Type, SystemName, Order and Status are overwritten for every culture, while title, content
    /// and tokens change only for the current culture's entry.
    /// </summary>
    public void Update(ICulture culture, string content, PromptType type, string title, string systemName, int order,
        PromptStatus status, int tokens)
    {
        Type = type;
        SystemName = systemName;
        Order = order;
        Status = status;

        var currentCulture = culture.GetCurrentCultureName();

        var localizedPrompt = Localizations.FirstOrDefault(l => l.Culture == currentCulture);
        // The new localization is built before the old one is removed, so a blank title, content
        // or culture throws while Localizations is still unchanged.
        var newLocalizedPrompt = LocalizedPrompt.Create(title, content, currentCulture, tokens);

        if (localizedPrompt != null)
            Localizations.Remove(localizedPrompt);
        // Removing then adding keeps at most one entry per culture, but moves the updated one to
        // the end of the list.
        Localizations.Add(newLocalizedPrompt);

        CheckPolicies();
    }
    
    public LocalizedPrompt GetLocalizedPrompt(ICulture culture)
    {
        if (Localizations == null || Localizations.Count == 0)
            throw BotExceptions.NoLocalizationsAvailable();

        var currentCulture = culture.GetCurrentCultureName();
        var localizedPrompt = Localizations.FirstOrDefault(l => l.Culture == currentCulture);
        if (localizedPrompt != null)
            return localizedPrompt;

        var defaultCulture = culture.GetDefaultCultureName();
        localizedPrompt = Localizations.FirstOrDefault(l => l.Culture == defaultCulture);
        if (localizedPrompt != null)
            return localizedPrompt;

        // Example: current culture "fr-FR", default "en-US", and only a "de-DE" entry stored; both
        // lookups miss, so the "de-DE" entry is returned.
        return Localizations.FirstOrDefault() ?? throw BotExceptions.NoLocalizationsAvailable();
    }

    protected void CheckPolicies()
    {
        if (SystemName.IsNullOrEmptyOrWhiteSpace())
            throw BotExceptions.PromptSystemNameIsRequired();

        // Runs only after the blank check, so a name such as "welcome_1" passes while "welcome-1"
        // is rejected here.
        if (!SystemName.IsAlphanumericAndUnderscore())
            throw BotExceptions.PromptSystemNameMustContainOnlyAlphanumericAndUnderscore();
    }
}
