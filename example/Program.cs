// The example host: starts the module (with the stand-in servers) and runs the commands read from
// standard input, one a line: `Interface.Method [json arguments]`, e.g.
//   IBotService.GetBots
//   ISettingService.UpdateThemeSetting ["user-1", "<bot id>", "Light"]
//   IChatService.CreateChat {"BotId": "<bot id>", "UserId": "user-1", "FirstMessageContent": "Hi"}
// A single object or value is the only argument; a JSON array holds one element per argument.
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Example;
using Microsoft.Extensions.DependencyInjection;
using SeldeLia.DevKit.AIChatBot.Services.Bots;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.AIChatBot.Services.Credits;
using SeldeLia.DevKit.AIChatBot.Services.Embeddings;
using SeldeLia.DevKit.AIChatBot.Services.Settings;
using SeldeLia.DevKit.Contracts.Services;

// One options object serves argument parsing, event printing and result printing: property names
// match regardless of case, enums read and write as their names (so "Light" binds to a theme), and
// non-ASCII text prints unescaped.
var json = new JsonSerializerOptions
{
    PropertyNameCaseInsensitive = true, Converters = { new JsonStringEnumConverter() }, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
};
// Only these interfaces can be called. The part of the command before the dot must equal one of
// these type names exactly, or Single throws and the line prints an error.
Type[] interfaces = [typeof(IBotService), typeof(IChatService), typeof(ICreditService), typeof(ISettingService),
                     typeof(IEmbeddingService), typeof(IBotAccessorService)];

await using var host = await ModuleHost.StartAsync(args);
// Events print as they are published, so a command's event lines come before its result line.
host.Events.Published += e => Console.WriteLine($"event {e.GetType().Name} {JsonSerializer.Serialize(e, e.GetType(), json)}");
Console.WriteLine("Ready. Commands: Interface.Method [json arguments]; an empty line or 'exit' ends.");

// The loop stops at the end of input, on a blank or whitespace-only line, or on "exit". The line
// is trimmed before these checks.
while (Console.ReadLine() is { } line && line.Trim() is { Length: > 0 } command && command != "exit")
{
    try
    {
        // For "IBotService.GetBots" there is no space, so the whole command is the name and there
        // are no arguments. A name with no dot fails at the slicing below and prints an error.
        var space = command.IndexOf(' ');
        var name = space < 0 ? command : command[..space];
        var argumentsJson = space < 0 ? "" : command[(space + 1)..].Trim();
        var dot = name.IndexOf('.');
        var type = interfaces.Single(i => i.Name == name[..dot]);
        // A JSON array is spread over the parameters, one element each. Any other value is the
        // only argument, so a single list parameter must be wrapped in an outer array, e.g. [[1,
        // 2]].
        var arguments = argumentsJson.Length == 0 ? [] :
            JsonDocument.Parse(argumentsJson).RootElement is { ValueKind: JsonValueKind.Array } array
                ? array.EnumerateArray().ToArray() : [JsonDocument.Parse(argumentsJson).RootElement];
        // An overload fits when the argument count lies between its required and total parameter
        // counts. With 2 arguments, (a, b, c = null) fits because 2 ≤ 2 ≤ 3. If no overload fits,
        // or more than one does, Single throws.
        var method = type.GetMethods().Single(m => m.Name == name[(dot + 1)..] &&
            m.GetParameters().Count(p => !p.IsOptional) <= arguments.Length && arguments.Length <= m.GetParameters().Length);

        // Each command gets a fresh scope, so scoped services such as the database context are not
        // shared between commands.
        using var scope = host.Services.CreateScope();
        // Parameters past the last given argument take their declared default value.
        var values = method.GetParameters()
            .Select((p, i) => i < arguments.Length ? arguments[i].Deserialize(p.ParameterType, json) : p.DefaultValue)
            .ToArray();
        var task = (Task)method.Invoke(scope.ServiceProvider.GetRequiredService(type), values)!;
        await task;
        // The result is read by reflection from the task's runtime type, because the return type
        // differs from method to method.
        var result = task.GetType().GetProperty("Result")!.GetValue(task);
        Console.WriteLine($"result {JsonSerializer.Serialize(result, json)}");
    }
    catch (Exception ex) when (ex is not OutOfMemoryException)
    {
        // Invoke wraps exceptions thrown synchronously by the method in TargetInvocationException,
        // so the inner message is shown. Faults of the awaited task arrive unwrapped.
        Console.WriteLine($"error {(ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message}");
    }
}
