// Stand-in for the model services (Ollama, Gemini): the Ollama part. /api/chat answers (NDJSON stream
// or one object) with text built from the request; /api/embed returns hashed
// bag-of-words + character-trigram vectors of ModelStandInServer.EmbeddingSize dimensions.
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace ModelServer;

internal static class OllamaStandIn
{
    private const string ContextPrefix = "Retrieved Context: ";

    public static async Task ChatAsync(HttpContext ctx, JsonObject body)
    {
        var model = (string?)body["model"] ?? "unknown";
        var messages = (body["messages"] as JsonArray ?? []).OfType<JsonObject>()
            .Select(m => (Role: (string?)m["role"] ?? "", Content: (string?)m["content"] ?? ""))
            .ToList();

        var reply = BuildReply(messages);
        var promptCount = messages.Sum(m => ModelStandInServer.CountWords(m.Content));
        var evalCount = ModelStandInServer.CountWords(reply);
        var started = DateTime.UtcNow;
        JsonObject Chunk(string content, bool done) => new()
        {
            ["model"] = model,
            ["created_at"] = DateTime.UtcNow.ToString("o"),
            ["message"] = new JsonObject { ["role"] = "assistant", ["content"] = content },
            ["done"] = done,
        };
        JsonObject Final(string content)
        {
            var o = Chunk(content, true);
            o["done_reason"] = "stop";
            o["total_duration"] = (DateTime.UtcNow - started).Ticks * 100;
            o["load_duration"] = 0;
            o["prompt_eval_count"] = promptCount;
            o["prompt_eval_duration"] = 0;
            o["eval_count"] = evalCount;
            o["eval_duration"] = 0;
            return o;
        }

        // Ollama streams unless "stream" is explicitly false.
        if ((bool?)body["stream"] == false)
        {
            await ModelStandInServer.WriteJson(ctx, Final(reply));
            return;
        }

        ctx.Response.ContentType = "application/x-ndjson";
        // One token a chunk, as a model streams: words with their leading spaces, line breaks on their own.
        foreach (Match word in Regex.Matches(reply, @"\s*\n|\s+$|[^\S\n]*\S+"))
            await WriteLine(ctx, Chunk(word.Value, false));
        await WriteLine(ctx, Final(""));
    }

    /// <summary>Quotes the last user message, counts system prompts and lists retrieved context passages.</summary>
    private static string BuildReply(List<(string Role, string Content)> messages)
    {
        var lastUser = messages.LastOrDefault(m => m.Role == "user").Content ?? "";
        var systemCount = messages.Count(m => m.Role == "system");
        var contexts = messages
            .Where(m => m.Role == "assistant" && m.Content.StartsWith(ContextPrefix, StringComparison.Ordinal))
            .Select(m => m.Content[ContextPrefix.Length..].Trim())
            .Select(c => c.Length > 80 ? c[..80] : c)
            .ToList();

        var text = new StringBuilder($"You said: \"{lastUser}\". ");
        text.Append($"I received {systemCount} system prompt(s) and {contexts.Count} context passage(s).");
        if (contexts.Count > 0) text.Append(" Context: ").AppendJoin(" | ", contexts);
        return text.ToString();
    }

    private static async Task WriteLine(HttpContext ctx, JsonObject line)
    {
        await ctx.Response.WriteAsync(line.ToJsonString() + "\n", ctx.RequestAborted);
        await ctx.Response.Body.FlushAsync(ctx.RequestAborted);
    }

    /// <summary>POST /api/embed: "input" is a string or an array of strings.</summary>
    public static Task EmbedAsync(HttpContext ctx, JsonObject body)
    {
        var inputs = body["input"] switch
        {
            JsonArray a => a.Select(n => (string?)n ?? "").ToList(),
            JsonValue v => [(string?)v ?? ""],
            _ => new List<string>(),
        };
        return ModelStandInServer.WriteJson(ctx, new
        {
            model = (string?)body["model"] ?? "unknown",
            embeddings = inputs.Select(Embed),
            prompt_eval_count = inputs.Sum(ModelStandInServer.CountWords),
        });
    }

    /// <summary>
    /// Hashed bag of lower-cased words (weight 1) and their character trigrams (weight 0.5), L2-normalized.
    /// All weights are positive, so cosine similarities lie in [0, 1]; texts sharing words score higher.
    /// </summary>
    internal static float[] Embed(string text)
    {
        var v = new float[ModelStandInServer.EmbeddingSize];
        void Add(string feature, float weight) => v[ModelStandInServer.Hash(feature) % (uint)v.Length] += weight;
        foreach (Match m in Regex.Matches(text.ToLowerInvariant(), @"[\p{L}\p{N}]+"))
        {
            Add("w:" + m.Value, 1f);
            var padded = $" {m.Value} ";
            for (var i = 0; i + 3 <= padded.Length; i++) Add("t:" + padded.Substring(i, 3), 0.5f);
        }
        var norm = MathF.Sqrt(v.Sum(x => x * x));
        if (norm == 0) v[0] = 1; // empty text: a unit vector rather than zeros (avoids NaN cosines)
        else for (var i = 0; i < v.Length; i++) v[i] /= norm;
        return v;
    }
}
