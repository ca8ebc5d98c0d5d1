using SeldeLia.DevKit.Domain.Services;

namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Bot lookups beside the base repository methods; the uniqueness and widget checks take the id of
/// the bot being checked so it does not count against itself.
/// </summary>
public interface IBotRepository : IBaseAggregateRepository<Bot>
{
    /// <summary>The bots attached to the knowledge base.</summary>
    Task<IEnumerable<Bot>> GetBotsByEmbeddingId(string embeddingId);
    /// <summary>True when no other bot has this display name.</summary>
    bool DisplayNameIsUnique(string botId, string name);
    /// <summary>True when no other bot has this system name.</summary>
    bool SystemNameIsUnique(string botId, string name);
    /// <summary>The bot with this system name, or null.</summary>
    Task<Bot?> GetBySystemName(string name);
    /// <summary>The bot assigned to the widget, or null.</summary>
    Task<Bot?> GetWidgetBot();
    /// <summary>True when no bot other than the given one is assigned to the widget.</summary>
    bool NoBotIsAssignedToWidget(string exceptBotId);
    /// <summary>The bots that grant free credits.</summary>
    Task<IEnumerable<Bot>> GetBotsWithFreeCredits();
}
