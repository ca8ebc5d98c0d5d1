// Stand-in for the model services (Ollama, Gemini): an in-process loopback HTTP server whose
// answers are computed from each request. Start it with ModelStandInServer.StartAsync(port).
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ModelServer;

public sealed class ModelStandInServer : IAsyncDisposable, IDisposable
{
    public const int EmbeddingSize = 256;

    private readonly WebApplication _app;
    private int _disposed;

    private ModelStandInServer(WebApplication app, int port)
    {
        _app = app;
        Port = port;
        BaseUri = new Uri($"http://127.0.0.1:{port}/");
    }

    public int Port { get; }
    public Uri BaseUri { get; }

    /// <summary>Starts listening on 127.0.0.1; port 0 picks a free port.</summary>
    public static async Task<ModelStandInServer> StartAsync(int port = 0)
    {
        // Empty builder: no appsettings or ASPNETCORE_* settings of the hosting process leak in.
        var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        builder.WebHost.UseKestrelCore().ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
        builder.Services.AddRoutingCore();
        builder.Logging.AddConsole().SetMinimumLevel(LogLevel.Warning);
        var app = builder.Build();

        app.MapPost("/api/chat", ctx => WithJson(ctx, body => OllamaStandIn.ChatAsync(ctx, body)));
        app.MapPost("/api/embed", ctx => WithJson(ctx, body => OllamaStandIn.EmbedAsync(ctx, body)));
        app.MapPost("/v1beta/models/{model}:generateContent",
            (HttpContext ctx, string model) => WithJson(ctx, body => GeminiStandIn.GenerateContentAsync(ctx, model, body)));

        await app.StartAsync();
        return new ModelStandInServer(app, new Uri(app.Urls.First()).Port); // the bound port, also when 0 was asked
    }

    /// <summary>Parses the request body as a JSON object (400 when it is not one) and runs the handler.</summary>
    private static async Task WithJson(HttpContext ctx, Func<JsonObject, Task> handler)
    {
        JsonObject? body;
        try { body = await JsonNode.ParseAsync(ctx.Request.Body, cancellationToken: ctx.RequestAborted) as JsonObject; }
        catch (JsonException) { body = null; }
        if (body is null)
        {
            await WriteJson(ctx, new { error = "request body must be a JSON object" }, 400);
            return;
        }
        try { await handler(body); }
        catch (InvalidOperationException e) when (!ctx.Response.HasStarted) // a field of the wrong JSON type
        {
            await WriteJson(ctx, new { error = e.Message }, 400);
        }
    }

    internal static Task WriteJson(HttpContext ctx, object value, int status = 200)
    {
        ctx.Response.StatusCode = status;
        return ctx.Response.WriteAsJsonAsync(value, ctx.RequestAborted);
    }

    /// <summary>Whitespace-separated word count, used as a token-ish count.</summary>
    internal static int CountWords(string? text) =>
        string.IsNullOrEmpty(text) ? 0 : text.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Length;

    /// <summary>Stable 32-bit FNV-1a hash (string.GetHashCode differs per process).</summary>
    internal static uint Hash(string text)
    {
        var h = 2166136261u;
        foreach (var c in text) h = (h ^ c) * 16777619u;
        return h;
    }

    public async ValueTask DisposeAsync()
    {
        if (Interlocked.Exchange(ref _disposed, 1) == 1) return;
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();
}
