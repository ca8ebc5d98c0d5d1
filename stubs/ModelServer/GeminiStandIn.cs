// Stand-in for the model services (Ollama, Gemini): the Gemini generateContent part. Checks the
// x-goog-api-key header, then answers with a text part describing the "drawing" and a 64x64 PNG
// whose colours and pattern are derived from a hash of the prompt.
using System.IO.Compression;
using System.Text.Json.Nodes;

namespace ModelServer;

/// <summary>
/// Answers a generateContent request once a key is present, taken from the x-goog-api-key header or
/// else the key query parameter. All text parts are joined with newlines and hashed into one seed,
/// which picks the pattern and both colours. The description quotes only the last text part. Png
/// then writes the signature, an IHDR chunk, one zlib-compressed IDAT chunk and an IEND chunk, each
/// ending in its CRC.
/// </summary>
internal static class GeminiStandIn
{
    private const int ImageSize = 64;

    public static Task GenerateContentAsync(HttpContext ctx, string model, JsonObject body)
    {
        var key = ctx.Request.Headers["x-goog-api-key"].ToString();
        // Any non-blank key passes, whether from the header or the query, whereas the real service
        // rejects keys it does not recognise.
        if (string.IsNullOrWhiteSpace(key)) key = ctx.Request.Query["key"].ToString();
        if (string.IsNullOrWhiteSpace(key))
            return ModelStandInServer.WriteJson(ctx, new
            {
                error = new { code = 403, message = "Method doesn't allow unregistered callers: missing x-goog-api-key.", status = "PERMISSION_DENIED" },
            }, 403);

        var parts = (body["contents"] as JsonArray ?? [])
            .SelectMany(c => c?["parts"] as JsonArray ?? [])
            .OfType<JsonObject>()
            .ToList();
        var texts = parts.Select(p => (string?)p["text"]).OfType<string>().ToList();
        var images = parts.Count(p => p["inlineData"] is JsonObject || p["inline_data"] is JsonObject);
        var prompt = texts.LastOrDefault() ?? "";
        var seed = ModelStandInServer.Hash(string.Join("\n", texts));

        // Without IMAGE in generationConfig.responseModalities (when given) the reply is text only.
        var modalities = body["generationConfig"]?["responseModalities"] as JsonArray;
        var wantsImage = modalities is null || modalities.Any(m => string.Equals((string?)m, "IMAGE", StringComparison.OrdinalIgnoreCase));

        var description = wantsImage
            ? $"Here is a {ImageSize}x{ImageSize} {Pattern(seed)} picture in colours #{Colour(seed, 0):x6} and #{Colour(seed, 1):x6} for \"{prompt}\", "
            : $"Text-only answer for \"{prompt}\", ";
        description += $"made from {texts.Count} text part(s) and {images} reference image(s).";

        var outParts = new List<object> { new { text = description } };
        if (wantsImage)
            outParts.Add(new { inlineData = new { mimeType = "image/png", data = Convert.ToBase64String(DrawPng(seed)) } });

        // The token counts are whitespace word counts plus fixed amounts per input image and per
        // drawn image, not the tokenizer counts the real service reports.
        var promptTokens = texts.Sum(ModelStandInServer.CountWords) + images * 258;
        var outTokens = ModelStandInServer.CountWords(description) + (wantsImage ? 1290 : 0);
        return ModelStandInServer.WriteJson(ctx, new
        {
            candidates = new[] { new { content = new { role = "model", parts = outParts }, finishReason = "STOP", index = 0 } },
            usageMetadata = new { promptTokenCount = promptTokens, candidatesTokenCount = outTokens, totalTokenCount = promptTokens + outTokens },
            modelVersion = model,
        });
    }

    private static string Pattern(uint seed) => (seed % 3) switch { 0 => "striped", 1 => "checkered", _ => "gradient" };

    private static int Colour(uint seed, int index) => (int)(ModelStandInServer.Hash($"{index}:{seed}") & 0xFFFFFF);

    /// <summary>An RGB image mixing two seed colours in a seed-chosen pattern, encoded as PNG.</summary>
    private static byte[] DrawPng(uint seed)
    {
        int a = Colour(seed, 0), b = Colour(seed, 1), cell = 4 + (int)(seed >> 8) % 12;
        var rgb = new byte[ImageSize * ImageSize * 3];
        for (var y = 0; y < ImageSize; y++)
        for (var x = 0; x < ImageSize; x++)
        {
            var t = (seed % 3) switch
            {
                0 => (x + y) / cell % 2,                          // diagonal stripes
                1 => (x / cell + y / cell) % 2,                   // checkerboard
                _ => (float)(x + y) / (2 * ImageSize - 2),        // diagonal gradient
            };
            for (var c = 0; c < 3; c++)
            {
                int ca = (a >> (16 - 8 * c)) & 0xFF, cb = (b >> (16 - 8 * c)) & 0xFF;
                rgb[(y * ImageSize + x) * 3 + c] = (byte)(ca + (cb - ca) * t);
            }
        }
        return Png.Encode(ImageSize, ImageSize, rgb);
    }
}

/// <summary>Minimal PNG encoder: 8-bit RGB, no interlace, filter type 0 on every row.</summary>
internal static class Png
{
    private static readonly uint[] CrcTable = Enumerable.Range(0, 256).Select(n =>
    {
        var c = (uint)n;
        for (var k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        return c;
    }).ToArray();

    public static byte[] Encode(int width, int height, byte[] rgb)
    {
        var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);

        var header = new byte[13];
        WriteUInt32(header, 0, (uint)width);
        WriteUInt32(header, 4, (uint)height);
        header[8] = 8; // bit depth
        header[9] = 2; // colour type: truecolour RGB
        WriteChunk(png, "IHDR", header);

        var raw = new MemoryStream();
        using (var zlib = new ZLibStream(raw, CompressionLevel.Optimal, leaveOpen: true))
            for (var y = 0; y < height; y++)
            {
                zlib.WriteByte(0); // filter: none
                zlib.Write(rgb, y * width * 3, width * 3);
            }
        WriteChunk(png, "IDAT", raw.ToArray());
        WriteChunk(png, "IEND", []);
        return png.ToArray();
    }

    private static void WriteChunk(Stream s, string type, byte[] data)
    {
        var chunk = new byte[12 + data.Length];
        WriteUInt32(chunk, 0, (uint)data.Length);
        for (var i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
        data.CopyTo(chunk, 8);
        var crc = 0xFFFFFFFFu;
        for (var i = 4; i < 8 + data.Length; i++) crc = CrcTable[(crc ^ chunk[i]) & 0xFF] ^ (crc >> 8);
        WriteUInt32(chunk, 8 + data.Length, crc ^ 0xFFFFFFFFu);
        s.Write(chunk);
    }

    private static void WriteUInt32(byte[] buffer, int offset, uint value) =>
        System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(offset), value);
}
