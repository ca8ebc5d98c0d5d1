/*
 * Read model of an embedding configuration, including its Endpoint, provider and model settings,
 * and its documents as GetDocumentDto items.
 */
using System.Collections.Generic;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Attributes;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;

public class GetEmbeddingDto : GetEntityDto
{
    /// <summary>
    /// Documents starts as an empty list, so a new instance enumerates as empty rather than null.
    /// </summary>
    public GetEmbeddingDto()
    {
        Documents = new List<GetDocumentDto>();
    }

    public string DisplayName { get; set; }

    public string SystemName { get; set; }

    public int MaxSimilarChunks { get; set; }

    public float MinSimilarityScore { get; set; }

    public string Endpoint { get; set; }

    [DoNotLog]
    public string ApiKey { get; set; }

    public AIEmbeddingProvider Provider { get; set; }

    public string ModelName { get; set; }

    public int Dimension { get; set; }

    public DistanceMetric DistanceMetric { get; set; }

    public IEnumerable<GetDocumentDto> Documents { get; set; }
}
