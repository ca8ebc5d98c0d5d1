using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.Infrastructure.Database;
using MongoDB.Driver;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;

/// <summary>
/// Repository composed with Embedding default repository methods.
/// </summary>
internal class EmbeddingRepository : MongoDbBaseAggregateRepository<Embedding>, IEmbeddingRepository
{
    #region Dependencies

    private readonly IMongoCollection<Embedding> _embeddings;

    #endregion

    #region CTor

    public EmbeddingRepository(AIChatBotDbContext dbContext) : base(dbContext.Embeddings)
    {
        //Dependencies
        _embeddings = dbContext.Embeddings;
    }

    #endregion

    #region Methods

    /// <summary>
    /// A name counts as unique when no record has it, or when the record that has it is the
    /// knowledge base itself, so renaming one to its current name passes. Only the first match is
    /// checked.
    /// </summary>
    public bool DisplayNameIsUnique(string id, string name)
    {
        var result = _embeddings.Find(e => e.DisplayName == name).FirstOrDefault();
        return result == null || result.Id == id;
    }

    /// <summary>
    /// Same rule as the display name check, matched on the system name instead.
    /// </summary>
    public bool SystemNameIsUnique(string id, string name)
    {
        var result = _embeddings.Find(e => e.SystemName == name).FirstOrDefault();
        return result == null || result.Id == id;
    }

    #endregion
}
