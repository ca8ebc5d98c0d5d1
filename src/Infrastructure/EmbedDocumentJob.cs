/*
 * Background job that turns one uploaded document into stored vector chunks. It loads the
 * embedding record, finds the document in it and extracts plain text from the file bytes according
 * to the file extension. It then splits the text into batches of chunks, asks the embedding
 * generator for one vector per chunk, and adds each chunk to the vector collection named by the
 * embedding's SystemName. Afterwards the document is marked processed with its chunk count, or
 * marked failed on any exception. The record is saved with a version check against the version
 * read at load time.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Vectors;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.Extensions.Logging;
using System.Text;
using UglyToad.PdfPig;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure
{
    public class EmbedDocumentJob
    {
        private readonly IEmbeddingRepository _embeddingRepository;
        private readonly ITextChunker _textChunker;
        private readonly IChunkRepository _chunkRepository;
        private readonly IEmbeddingGenerator _embeddingGenerator;
        private readonly ILogger<EmbedDocumentJob> _logger;

        public EmbedDocumentJob(IEmbeddingRepository embeddingRepository, ITextChunker textChunker, IChunkRepository chunkRepository, IEmbeddingGenerator embeddingGenerator, ILogger<EmbedDocumentJob> logger)
        {
            _embeddingRepository = embeddingRepository;
            _textChunker = textChunker;
            _chunkRepository = chunkRepository;
            _embeddingGenerator = embeddingGenerator;
            _logger = logger;
        }

        public async Task Execute(string embeddingId, string documentId, string fileName, byte[] fileBytes, int chunkSizeInTokens)
        {
            var embedding = await _embeddingRepository.GetByIdAsync(embeddingId);
            // A missing record or document only logs and returns; nothing is saved in that case.
            if (embedding == null)
            {
                _logger.LogError("Embedding not found: {EmbeddingId}", embeddingId);
                return;
            }

            // Captured before any change so that the final save can detect whether another writer
            // updated the record in the meantime.
            var loadedVersion = embedding.Version;
            var document = embedding.Documents.FirstOrDefault(d => d.Id == documentId);
            if (document == null)
            {
                _logger.LogError("Document not found: {DocumentId}", documentId);
                return;
            }

            try
            {
                // Unsupported extensions yield an empty string instead of an error, and that text
                // goes to the chunker unchanged.
                var content = ExtractText(fileName, fileBytes);

                _logger.LogInformation("Embedding document {DocumentId} ...", document.Id);

                // Larger chunks mean fewer chunks per request: 300 tokens per chunk gives batches
                // of 5, and 2000 tokens gives batches of 1.
                var batchSize = GetBatchSize(chunkSizeInTokens);
                var chunkIndex = 0;
                foreach (var chunkBatch in _textChunker.ChunkIntoBatches(content, chunkSizeInTokens, batchSize))
                {
                    var chunkBatchList = chunkBatch.ToList();
                    var vectorBatch = await _embeddingGenerator.GenerateEmbeddings(chunkBatchList, embedding.Provider, embedding.ApiKey, embedding.ModelName, embedding.Endpoint);
                    var vectorBatchList = vectorBatch.ToList();

                    // Chunks and vectors are paired by position, so a count mismatch throws, and
                    // the catch below marks the document failed.
                    if (chunkBatchList.Count != vectorBatchList.Count)
                        throw new InvalidOperationException("The number of vectors does not match the number of text chunks.");

                    for (var chunkBatchIndex = 0; chunkBatchIndex < chunkBatchList.Count; chunkBatchIndex++)
                    {
                        // chunkIndex keeps counting across batches, so two batches of 5 give
                        // indexes 0 to 9. Its final value is the total chunk count passed when the
                        // document is marked processed.
                        var chunk = Chunk.Create(embedding.Id, document.Id, chunkIndex++, chunkBatchList[chunkBatchIndex], vectorBatchList[chunkBatchIndex], document.Title);
                        await _chunkRepository.AddChunkToCollection(embedding.SystemName, embedding.Dimension, embedding.DistanceMetric, chunk);
                    }
                }

                _logger.LogInformation("Document {DocumentId} embedded successfully", document.Id);
                embedding.SetDocumentAsProcessed(document.Id, chunkIndex);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error embedding document {DocumentId}", document.Id);
                embedding.SetDocumentAsFailed(document.Id);
            }

            // Runs after both success and failure, so either status is persisted. Errors from this
            // save are outside the try and propagate to the caller.
            await _embeddingRepository.ConcurrencySafeUpdateAsync(embedding, loadedVersion);
        }

        private int GetBatchSize(int chunkSizeInTokens)
        {
            return chunkSizeInTokens switch
            {
                <= 256 => 10,
                <= 512 => 5,
                <= 1024 => 2,
                _ => 1
            };
        }

        private string ExtractText(string fileName, byte[] fileBytes)
        {
            // Lower-casing lets ".PDF" match. A null name, or a name without an extension, falls
            // to the empty-string branch.
            var extension = Path.GetExtension(fileName)?.ToLowerInvariant(); // .txt, .pdf, .docx
            return extension switch
            {
                ".txt" => Encoding.UTF8.GetString(fileBytes),
                ".pdf" => ExtractTextFromPdf(fileBytes),
                ".docx" => ExtractTextFromWord(fileBytes),
                _ => string.Empty
            };
        }

        private string ExtractTextFromWord(byte[] fileBytes)
        {
            using var stream = new MemoryStream(fileBytes);
            using var doc = WordprocessingDocument.Open(stream, false);
            var body = doc.MainDocumentPart?.Document?.Body;

            // Each paragraph in the body becomes one line, including paragraphs nested inside
            // tables.
            return body == null ? string.Empty : string.Join(Environment.NewLine, body.Descendants<Paragraph>().Select(p => p.InnerText));
        }

        private string ExtractTextFromPdf(byte[] fileBytes)
        {
            using var stream = new MemoryStream(fileBytes);
            using var document = PdfDocument.Open(stream);

            var builder = new StringBuilder();
            foreach (var page in document.GetPages())
                builder.AppendLine(page.Text);

            return builder.ToString();
        }
    }
}
