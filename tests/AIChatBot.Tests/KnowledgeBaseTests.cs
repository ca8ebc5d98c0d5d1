/*
 * Tests that a knowledge base takes a document, embeds it into chunks in the background, feeds the
 * retrieved passages into a bot's replies, and then drops them again when the document or the
 * whole knowledge base is removed. CreateKnowledgeBase and AddDocument are used by the async
 * tests: the first points a new knowledge base at the configured model server, and the second adds
 * a document and polls until its status leaves Processing. Pdf and Docx build real file bytes from
 * plain text so that each supported format goes through the same check. Each test uses unique
 * names, so collections and records from other tests in the shared host do not collide. Two
 * synchronous tests cover how scores are compared with the minimum for each metric, and the
 * chunker's overlapping windows and argument checks.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Extensions.Configuration;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Vectors;
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.AIChatBot.Services.Bots;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.AIChatBot.Services.Embeddings;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace AIChatBot.Tests;

/// <summary>Documents embedded in the background, retrieved into the chat, and removed again.</summary>
[Collection("Module")]
public class KnowledgeBaseTests(ModuleFixture fixture)
{
    /// <summary>
    /// Used as document text in every embedding test, and as the phrase that the bot's reply must
    /// quote back.
    /// </summary>
    private const string Lighthouse = "The lighthouse lamp on Gull Island is lit every evening at sunset and turned off at dawn.";
    /// <summary>
    /// fixture.Get creates a new DI scope on each call, so every use of this property resolves the
    /// service from a fresh scope.
    /// </summary>
    private IEmbeddingService Embeddings => fixture.Get<IEmbeddingService>();
    private string ModelServer => fixture.Get<IConfiguration>()["StandIns:ModelServerUrl"]!;

    /// <summary>
    /// The defaults are the cosine metric and a 0.3 minimum score, and at most 2 similar chunks are
    /// returned. The same values are sent again through UpdateEmbedding, and that update must
    /// succeed before the id is returned.
    /// </summary>
    private async Task<string> CreateKnowledgeBase(DistanceMetric metric = DistanceMetric.Cosine, float minScore = 0.3f)
    {
        // The unique name is also the SystemName. The removal test later looks up a Qdrant
        // collection under that SystemName.
        var name = ModuleFixture.Unique("Kb");
        var dto = new UpdateEmbeddingDto { DisplayName = name, SystemName = name, ApiKey = "k", ModelName = "embed", Provider = AIEmbeddingProvider.Ollama,
                                           Dimension = 256, MaxSimilarChunks = 2, MinSimilarityScore = minScore, DistanceMetric = metric, Endpoint = ModelServer };
        var id = (await Embeddings.CreateEmbedding(dto)).Value.EntityId;
        Assert.True((await Embeddings.UpdateEmbedding(id, dto)).IsSuccess);
        return id;
    }

    /// <summary>
    /// Polls up to 200 times, 50 ms apart, which is about ten seconds plus call time. It returns
    /// the document in whatever status it first shows other than Processing, so callers still have
    /// to check for Processed. A TimeoutException is thrown only if the document never leaves
    /// Processing.
    /// </summary>
    private async Task<GetDocumentDto> AddDocument(string embeddingId, string fileName, byte[] bytes)
    {
        // A chunk size of 32 tokens is small enough that the four-times-repeated sentence is split
        // into several chunks.
        var documentId = (await Embeddings.AddDocument(new AddDocumentDto { EmbeddingId = embeddingId, Title = fileName, FileName = fileName, FileBytes = bytes, ChunkSizeInTokens = 32 })).Value.EntityId;
        for (var i = 0; i < 200; i++)
        {
            // Each pass reloads the whole embedding and picks the document by id. Single throws if
            // the document is missing from the list.
            var document = (await Embeddings.GetEmbedding(embeddingId)).Value.Documents.Single(d => d.Id == documentId);
            if (document.EmbeddingStatus != EmbeddingStatus.Processing)
                return document;
            await Task.Delay(50);
        }
        throw new TimeoutException("The document was not embedded.");
    }

    /// <summary>
    /// Draws the whole text on one A4 page in the built-in Helvetica font, at 10 pt, starting at
    /// point (20, 700).
    /// </summary>
    private static byte[] Pdf(string text)
    {
        var builder = new PdfDocumentBuilder();
        var font = builder.AddStandard14Font(Standard14Font.Helvetica);
        builder.AddPage(UglyToad.PdfPig.Content.PageSize.A4).AddText(text, 10, new PdfPoint(20, 700), font);
        return builder.Build();
    }

    /// <summary>
    /// The inner using block disposes the Word package before ToArray. Disposing is what writes the
    /// package parts to the stream, so reading the stream earlier would yield an incomplete file.
    /// </summary>
    private static byte[] Docx(string text)
    {
        using var stream = new MemoryStream();
        using (var document = WordprocessingDocument.Create(stream, WordprocessingDocumentType.Document))
            document.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new Body(new Paragraph(new Run(new Text(text)))));
        return stream.ToArray();
    }

    [Theory]
    [InlineData("notes.txt")]
    [InlineData("notes.pdf")]
    [InlineData("notes.docx")]
    public async Task A_document_is_embedded_into_chunks(string fileName)
    {
        // Four copies of the sentence with 32-token chunks are expected to give at least three
        // chunks.
        var text = string.Join(" ", Enumerable.Repeat(Lighthouse, 4));
        // Only .pdf and .docx get a binary format. Every other extension, .txt included, is sent
        // as UTF-8 text.
        var bytes = Path.GetExtension(fileName) switch { ".pdf" => Pdf(text), ".docx" => Docx(text), _ => System.Text.Encoding.UTF8.GetBytes(text) };

        var document = await AddDocument(await CreateKnowledgeBase(), fileName, bytes);

        Assert.Equal(EmbeddingStatus.Processed, document.EmbeddingStatus);
        Assert.True(document.ChunkCount >= 3);
    }

    [Fact]
    public async Task A_document_of_an_unknown_type_ends_processed_without_chunks()
    {
        // An extension the module does not handle still ends as Processed, just with zero chunks,
        // not as a failure.
        var document = await AddDocument(await CreateKnowledgeBase(), "notes.csv", System.Text.Encoding.UTF8.GetBytes(Lighthouse));
        Assert.Equal((EmbeddingStatus.Processed, 0), (document.EmbeddingStatus, document.ChunkCount));
    }

    [Fact]
    public async Task The_bot_answers_with_retrieved_passages_until_the_document_or_knowledge_base_is_removed()
    {
        var embeddingId = await CreateKnowledgeBase();
        // The document is short, and the reply check below expects exactly one retrieved passage,
        // which starts with the lighthouse sentence.
        var document = await AddDocument(embeddingId, "lighthouse.txt", System.Text.Encoding.UTF8.GetBytes(Lighthouse + " Parking is free on Sundays."));
        var bots = fixture.Get<IBotService>();
        var name = ModuleFixture.Unique("Bot");
        var botId = (await bots.CreateBot(new CreateBotDto { DisplayName = name, SystemName = name, ApiKey = "k", ModelName = "m", Provider = SeldeLia.DevKit.AIChatBot.Domain.Bots.AIChatProvider.Ollama })).Value.EntityId;
        await bots.UpdatePrimaryInfo(botId, new UpdateBotPrimaryInfoDto { DisplayName = name, SystemName = name, ApiKey = "k", ModelName = "m", Endpoint = ModelServer, EmbeddingId = embeddingId, Provider = SeldeLia.DevKit.AIChatBot.Domain.Bots.AIChatProvider.Ollama });
        // Debug mode is switched on for this bot. The reply content is then checked for the
        // passage count and the context text.
        await bots.UpdateAccessControl(botId, new UpdateBotAccessControlDto { DebugeMode = true });
        var chats = fixture.Get<IChatService>();
        var chatId = (await chats.CreateChat(new CreateChatDto { BotId = botId, UserId = "user-1", FirstMessageContent = "Hi" })).Value.EntityId;

        // The reply is found among the events the host has recorded, by the id of the message just
        // sent. Single requires exactly one completed-stream event for that message to exist
        // already when SendUserMessage returns.
        async Task<string> Ask()
        {
            var sent = (await chats.SendUserMessage(new SendMessageDto { ChatId = chatId, Content = "When is the lighthouse lamp lit?" })).Value.EntityId;
            return fixture.Host.Events.All.OfType<BotStreamContentCompleted>().Single(e => e.UserMessageId == sent).Content;
        }

        Assert.Contains("1 context passage(s). Context: The lighthouse lamp on Gull Island", await Ask());
        // The first message returned for user-1 is taken to be the question just asked. It must
        // store exactly one retrieved context.
        var asked = (await chats.GetChatMessages(chatId, "user-1")).Value.First();
        Assert.StartsWith("The lighthouse lamp", Assert.Single(asked.EmbeddingContexts).Content);

        // Once the only document is removed, retrieval finds nothing, and the same question
        // reports zero passages.
        Assert.True((await Embeddings.RemoveDocument(embeddingId, document.Id)).IsSuccess);
        Assert.Contains("0 context passage(s)", await Ask());

        // The SystemName is read before removal, because GetEmbedding cannot find the record
        // afterwards.
        var systemName = (await Embeddings.GetEmbedding(embeddingId)).Value.SystemName;
        Assert.True((await Embeddings.RemoveEmbedding(embeddingId)).IsSuccess);
        // Removing the knowledge base also clears the bot's link to it, leaving an empty string
        // rather than the old id.
        Assert.Equal("", (await bots.GetBot(botId)).Value.EmbeddingId);
        // Connects straight to Qdrant on the configured port to prove that the collection named
        // after the SystemName was deleted.
        var qdrant = new Qdrant.Client.QdrantClient("127.0.0.1", fixture.Get<IConfiguration>().GetValue<int>("AIChatBot:QdrantDB:Port"));
        Assert.False(await qdrant.CollectionExistsAsync(systemName));
    }

    /// <summary>
    /// Cosine and dot product rank higher scores as more similar, while Euclidean is a distance
    /// where lower is closer. So a Euclidean score of 0.3 against a minimum of 0.5 is kept, 0.7
    /// falls below, and a dot product of 1 against a minimum of 2 falls below.
    /// </summary>
    [Theory]
    [InlineData(DistanceMetric.Cosine, 0.5f, 0.7f, false)]
    [InlineData(DistanceMetric.Cosine, 0.5f, 0.3f, true)]
    [InlineData(DistanceMetric.DotProduct, 2f, 1f, true)]
    [InlineData(DistanceMetric.Euclidean, 0.5f, 0.3f, false)]
    [InlineData(DistanceMetric.Euclidean, 0.5f, 0.7f, true)]
    public void Scores_are_compared_with_the_minimum_as_each_metric_orders_them(DistanceMetric metric, float min, float score, bool below) =>
        Assert.Equal(below, Embedding.EmbeddingScoreIsBelowMin(score, min, metric));

    [Fact]
    public void The_chunker_makes_overlapping_windows_in_batches_and_checks_its_arguments()
    {
        var chunker = fixture.Get<ITextChunker>();
        // Sixty distinct words, w1 to w60, so that overlaps and the last word can be found in the
        // chunk text.
        var text = string.Join(" ", Enumerable.Range(1, 60).Select(i => "w" + i));

        // Flattening the batches gives the chunks in order, so neighbouring chunks can be
        // compared.
        var batches = chunker.ChunkIntoBatches(text, 20, 2, 5).ToList();
        var chunks = batches.SelectMany(b => b).ToList();
        // Every batch holds one or two chunks, never none.
        Assert.All(batches, b => Assert.InRange(b.Count, 1, 2));
        Assert.True(chunks.Count > 3);
        // Each window starts 15 tokens after the previous one, so consecutive chunks share text.
        Assert.Contains(chunks[0][^8..].Trim(), chunks[1]);
        // The last chunk must reach w60, so no tail of the text is dropped.
        Assert.EndsWith("w60", chunks[^1]);

        // Text that is only whitespace yields no batches at all.
        Assert.Empty(chunker.ChunkIntoBatches("  ", 20, 2));
        // ToList forces enumeration, so the argument check runs even if the method is lazy. Here
        // the third argument equals the second (10 and 10), which is refused.
        Assert.Throws<ArgumentException>(() => chunker.ChunkIntoBatches(text, 10, 2, 10).ToList());
        // A zero in the second position is refused.
        Assert.Throws<ArgumentException>(() => chunker.ChunkIntoBatches(text, 10, 0).ToList());
    }
}
