// Stand-in for the model services (Ollama, Gemini): command-line host.
// Usage: dotnet run --project stubs/ModelServer -- --Port 11434   (or env MODEL_SERVER_PORT; default 11434)
using System.Runtime.InteropServices;
using ModelServer;

var config = new ConfigurationBuilder().AddCommandLine(args).Build();
var port = int.Parse(config["Port"] ?? Environment.GetEnvironmentVariable("MODEL_SERVER_PORT") ?? "11434");

await using var server = await ModelStandInServer.StartAsync(port);
Console.WriteLine($"Model stand-in (Ollama /api/chat, /api/embed; Gemini generateContent) listening on {server.BaseUri} - Ctrl+C to stop");

var stop = new TaskCompletionSource();
void OnSignal(PosixSignalContext c) { c.Cancel = true; stop.TrySetResult(); }
using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, OnSignal);
using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, OnSignal);
await stop.Task;
