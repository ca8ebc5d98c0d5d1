/*
 * Models an embedding configuration as an aggregate root that owns its Document children and
 * reports each change as a domain event plus a tracked change name. Create encrypts the raw API
 * key before the constructor stores it, and Update encrypts again only when the incoming key
 * differs from the stored one. Both paths check names against the repository after the fields are
 * set, then raise their event. Document status changes go through the aggregate by document Id.
 * EmbeddingScoreIsBelowMin is a stateless helper for filtering scores by metric.
 */
using System.Diagnostics.CodeAnalysis;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Extensions;
using SeldeLia.DevKit.Domain.Entities;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

public sealed class Embedding : AggregateRoot
{
    /// <summary>
    /// Stores encryptedKey as given without encrypting it; Create is the path that encrypts a raw
    /// key first.
    /// </summary>
    public Embedding(
        [NotNull] IEmbeddingRepository embeddingRepository,
        string displayName,
        string systemName,
        string encryptedKey,
        AIEmbeddingProvider provider,
        string modelName,
        int dimension,
        int maxSimilarChunks,
        float minSimilarityScore,
        DistanceMetric distanceMetric)
    {
        DisplayName = displayName;
        SystemName = systemName;
        ApiKey = encryptedKey;
        Provider = provider;
        ModelName = modelName;
        Dimension = dimension;
        MaxSimilarChunks = maxSimilarChunks;
        MinSimilarityScore = minSimilarityScore;
        DistanceMetric = distanceMetric;
        // Starts with no documents; Endpoint is not set here and stays null until Update supplies
        // one.
        Documents = [];

        // Runs after all fields are assigned because the checks read the properties, not the
        // parameters; a failure throws before any event is raised.
        CheckPolicies(embeddingRepository);

        AddDomainEvent(
            new EmbeddingCreated(Id, DisplayName, SystemName));
        TrackChange(nameof(EmbeddingCreated));
    }

    public string DisplayName { get; private set; }
    public string SystemName { get; private set; }
    public int MaxSimilarChunks {  get; private set; }
    public float MinSimilarityScore { get; private set; }
    public string ApiKey { get; private set; }
    public AIEmbeddingProvider Provider { get; private set; }
    public string ModelName { get; private set; }
    public string? Endpoint { get; private set; }
    public int Dimension { get; private set; }
    public DistanceMetric DistanceMetric { get; private set; }
    public List<Document> Documents { get; private set; }

    public static Embedding Create(
        [NotNull] IEmbeddingRepository embeddingRepository,
        [NotNull] IEncryptionService encryptionService,
        string displayName,
        string systemName,
        string apiKey,
        AIEmbeddingProvider provider,
        string modelName,
        int dimension,
        int maxSimilarChunks,
        float minSimilarityScore,
        DistanceMetric distanceMetric)
    {
        var encryptedKey = encryptionService.EncryptText(apiKey);
        return new Embedding(
            embeddingRepository,
            displayName,
            systemName,
            encryptedKey,
            provider,
            modelName,
            dimension,
            maxSimilarChunks,
            minSimilarityScore,
            distanceMetric);
    }

    public void Update(
        [NotNull] IEmbeddingRepository embeddingRepository,
        [NotNull] IEncryptionService encryptionService,
        string displayName,
        string systemName,
        string apiKey,
        AIEmbeddingProvider provider,
        string modelName,
        int dimension,
        int maxSimilarChunks,
        string? endpoint,
        float minSimilarityScore,
        DistanceMetric distanceMetric)
    {
        // System name, dimension and distance metric are fixed after creation; checking them
        // before any assignment means a rejected update leaves the aggregate unchanged.
        if (systemName != SystemName)
        {
            throw EmbeddingExceptions.SystemNameCanNotBeChanged();
        }

        if (dimension != Dimension)
        {
            throw EmbeddingExceptions.DimensionCanNotBeChanged();
        }

        if (distanceMetric != DistanceMetric)
        {
            throw EmbeddingExceptions.DistanceMetricCanNotBeChanged();
        }

        MinSimilarityScore = minSimilarityScore;
        DisplayName = displayName;
        SystemName = systemName;
        // ApiKey holds the encrypted value, so an incoming value equal to it is kept as is, while
        // any other value is treated as a new plain key and encrypted.
        if (ApiKey != apiKey)
        {
            ApiKey = encryptionService.EncryptText(apiKey);
        }
        Provider = provider;
        ModelName = modelName;
        Dimension = dimension;
        DistanceMetric = distanceMetric;
        MaxSimilarChunks = maxSimilarChunks;
        Endpoint = endpoint;

        // Checks the newly assigned display and system names, passing the aggregate's Id with each
        // name to the repository's uniqueness queries.
        CheckPolicies(embeddingRepository);

        AddDomainEvent(new EmbeddingUpdated(Id, DisplayName, SystemName));
        TrackChange(nameof(EmbeddingUpdated));
    }

    /// <summary>
    /// Only raises and tracks the removal event; it changes no fields or documents.
    /// </summary>
    public void Remove()
    {
        AddDomainEvent(
            new EmbeddingRemoved(Id, DisplayName, SystemName));
        TrackChange(nameof(EmbeddingRemoved));
    }

    public Document AddDocument(string title, string fileName, int chunkSizeInTokens)
    {
        // Document.Create validates the title and file name and throws before the list is touched;
        // the new document starts in Processing status.
        var document = Document.Create(title, fileName, chunkSizeInTokens);
        Documents.Add(document);
        AddDomainEvent(
            new EmbeddingDocumentAdded(Id, DisplayName, SystemName, document.Id));
        TrackChange(nameof(EmbeddingDocumentAdded));
        return document;
    }

    public void RemoveDocument(string documentId)
    {
        // Finds the document with a linear scan by Id; an unknown Id is a silent no-op with no
        // event, and the two status methods below follow the same rule.
        var document = Documents.FirstOrDefault(d => d.Id == documentId);
        if (document is not null)
        {
            Documents.Remove(document);
            AddDomainEvent(
                new EmbeddingDocumentRemoved(
                    Id,
                    DisplayName,
                    SystemName,
                    document.Id));
            TrackChange(nameof(EmbeddingDocumentRemoved));
        }
    }

    public void SetDocumentAsFailed(string documentId)
    {
        var document = Documents.FirstOrDefault(d => d.Id == documentId);
        if (document is not null)
        {
            document.SetAsFailed();
            AddDomainEvent(
                new EmbeddingDocumentFailed(
                    Id,
                    DisplayName,
                    SystemName, document.Id));
            TrackChange(nameof(EmbeddingDocumentFailed));
        }
    }

    public void SetDocumentAsProcessed(string documentId, int chunkCount)
    {
        // Unlike calling Document.SetAsProcessed directly, this also raises
        // EmbeddingDocumentProcessed for the aggregate.
        var document = Documents.FirstOrDefault(d => d.Id == documentId);
        if (document is not null)
        {
            document.SetAsProcessed(chunkCount);
            AddDomainEvent(
                new EmbeddingDocumentProcessed(
                    Id,
                    DisplayName,
                    SystemName,
                    document.Id));
            TrackChange(nameof(EmbeddingDocumentProcessed));
        }
    }

    /// <summary>
    /// Returns true when a score falls on the wrong side of the threshold for its metric. For
    /// Cosine and DotProduct, higher means closer, so 0.6 against a minimum of 0.7 is below. For
    /// Euclidean, lower means closer, so 0.9 against 0.7 counts as below. Unrecognized metrics
    /// return false, so nothing is filtered.
    /// </summary>
    public static bool EmbeddingScoreIsBelowMin(float score, float minSimilarityScore, DistanceMetric distanceMetric)
    {
        return distanceMetric switch
        {
            DistanceMetric.Cosine => score < minSimilarityScore,
            DistanceMetric.Euclidean => score > minSimilarityScore,
            DistanceMetric.DotProduct => score < minSimilarityScore,
            _ => false,
        };
    }

    protected override void CheckInvariants()
    {

    }

    /// <summary>
    /// Rules run in order and the first failure throws. The display name is checked for presence,
    /// then for uniqueness. The system name is then checked for presence, allowed characters and
    /// uniqueness. Because presence is checked first, the repository never receives a blank name.
    /// </summary>
    private void CheckPolicies(IEmbeddingRepository embeddingRepository)
    {
        if (DisplayName.IsNullOrEmptyOrWhiteSpace())
        {
            throw EmbeddingExceptions.DisplayNameIsRequired();
        }
        if (!embeddingRepository.DisplayNameIsUnique(Id, DisplayName))
        {
            throw EmbeddingExceptions.DisplayNameMustBeUnique();
        }
        if (SystemName.IsNullOrEmptyOrWhiteSpace())
        {
            throw EmbeddingExceptions.SystemNameIsRequired();
        }
        if (!SystemName.IsAlphanumericAndUnderscore())
        {
            throw EmbeddingExceptions.SystemNameMustContainOnlyAlphanumericAndUnderscore();
        }
        if (!embeddingRepository.SystemNameIsUnique(Id, SystemName))
        {
            throw EmbeddingExceptions.SystemNameMustBeUnique();
        }
    }
}
