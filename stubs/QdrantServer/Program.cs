// Stand-in for a Qdrant server: command-line entry point. Port from --Port or QDRANT_PORT (default 6334);
// serves gRPC on 127.0.0.1 until Ctrl+C or SIGTERM.
using System.Runtime.InteropServices;
using QdrantServer;

var settings = new ConfigurationBuilder().AddEnvironmentVariables("QDRANT_").AddCommandLine(args).Build();
var port = int.TryParse(settings["Port"], out var p) ? p : 6334;

await using var server = await QdrantStandInServer.StartAsync(port);
Console.WriteLine($"Qdrant stand-in listening on http://127.0.0.1:{server.Port} (gRPC, h2c). Press Ctrl+C to stop.");

// Ctrl+C (SIGINT) or SIGTERM stops the server.
var stopped = new TaskCompletionSource();
using var onInterrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
using var onTerminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
await stopped.Task;

void Stop(PosixSignalContext context)
{
	context.Cancel = true;
	stopped.TrySetResult();
}
