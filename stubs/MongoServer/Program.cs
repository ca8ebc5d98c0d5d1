// Stand-in for a MongoDB server: console host. Port from --Port or MONGO_PORT (default 27017); runs until Ctrl+C.
using MongoServer;

int port = 27017;
int portArg = Array.FindIndex(args, a => a.TrimStart('-').Equals("Port", StringComparison.OrdinalIgnoreCase));
string? portText = portArg >= 0 && portArg + 1 < args.Length ? args[portArg + 1]
    : args.Select(a => a.Split('=', 2)).FirstOrDefault(p => p.Length == 2 && p[0].TrimStart('-').Equals("Port", StringComparison.OrdinalIgnoreCase))?[1]
    ?? Environment.GetEnvironmentVariable("MONGO_PORT");
if (!string.IsNullOrWhiteSpace(portText)) port = int.Parse(portText);

using var server = MongoStandInServer.Start(port);
using var stopped = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.Set(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stopped.Set();
Console.WriteLine(server.ConnectionString);
stopped.Wait();
