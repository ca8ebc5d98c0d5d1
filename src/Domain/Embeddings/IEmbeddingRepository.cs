/*
 * Extends the base repository with checks that a display name or system name is unique.
 */
using SeldeLia.DevKit.Domain.Services;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public interface IEmbeddingRepository : IBaseAggregateRepository<Embedding>
{
    bool DisplayNameIsUnique(string id, string name);

    bool SystemNameIsUnique(string id, string name);
}
