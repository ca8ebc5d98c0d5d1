// The host's part of the platform: it joins the module to the configuration, logging, the platform
// stand-ins and Hangfire as a host would, and starts the stand-in servers when the settings ask for it.
using FluentValidation;
using Hangfire;
using Hangfire.InMemory;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using ModelServer;
using MongoServer;
using QdrantServer;
using SeldeLia.DevKit.AIChatBot;
using SeldeLia.DevKit.AIChatBot.Infrastructure;
using SeldeLia.DevKit.Application.Extensions;
using SeldeLia.DevKit.Contracts.Models;
using SeldeLia.DevKit.Infrastructure.Database;
using SeldeLia.DevKit.Infrastructure.Mapping;
using SeldeLia.DevKit.Platform;

namespace Example;

/// <summary>A started host with the module, and the stand-in servers it started.</summary>
public sealed class ModuleHost : IAsyncDisposable
{
    private readonly List<IAsyncDisposable> _standIns = [];

    private ModuleHost(IHost host) => Host = host;

    /// <summary>The generic host (Hangfire's server runs in it).</summary>
    public IHost Host { get; }

    /// <summary>The root service provider.</summary>
    public IServiceProvider Services => Host.Services;

    /// <summary>Every event the module published, in order.</summary>
    public EventRecorder Events => Services.GetRequiredService<EventRecorder>();

    /// <summary>
    /// Builds and starts the host: stand-in servers first (when StandIns:StartInProcess is true),
    /// then the module, then its seed data when the environment is Development.
    /// </summary>
    public static async Task<ModuleHost> StartAsync(string[] args, Action<IConfigurationBuilder>? configure = null)
    {
        var builder = Microsoft.Extensions.Hosting.Host.CreateApplicationBuilder(new HostApplicationBuilderSettings
        {
            Args = args,
            ContentRootPath = AppContext.BaseDirectory
        });
        configure?.Invoke(builder.Configuration);

        var standIns = new List<IAsyncDisposable>();
        if (builder.Configuration.GetValue<bool>("StandIns:StartInProcess"))
        {
            var mongo = MongoStandInServer.Start();
            var qdrant = await QdrantStandInServer.StartAsync();
            var model = await ModelStandInServer.StartAsync(builder.Configuration.GetValue<int>("StandIns:ModelServerPort"));
            standIns.AddRange([new AsyncDisposable(mongo.Dispose), qdrant, model]);
            builder.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["MongoDb:ConnectionString"] = mongo.ConnectionString,
                ["AIChatBot:QdrantDB:Host"] = "127.0.0.1",
                ["AIChatBot:QdrantDB:Port"] = qdrant.Port.ToString(),
                ["Gemini:BaseUrl"] = model.BaseUri.ToString(),
                ["StandIns:ModelServerUrl"] = model.BaseUri.ToString()
            });
        }

        AddHostServices(builder.Services, builder.Configuration);
        AddModuleBehindLicence(builder.Services, builder.Configuration);

        var moduleHost = new ModuleHost(builder.Build());
        moduleHost._standIns.AddRange(standIns);
        await moduleHost.Host.StartAsync();
        moduleHost.Services.UseAIChatBotModule(moduleHost.Host.Services.GetRequiredService<IHostEnvironment>().IsDevelopment());
        return moduleHost;
    }

    /// <summary>The platform's part: settings, stand-ins, Hangfire, the Gemini HttpClient and the event sink.</summary>
    private static void AddHostServices(IServiceCollection services, IConfiguration configuration)
    {
        var applicationSettings = configuration.GetSection("Application").Get<ApplicationSettings>() ?? new ApplicationSettings();
        services.AddPlatformStandIns(applicationSettings);
        services.AddSingleton(configuration.GetSection("MongoDb").Get<MongoDbSettings>()!);
        services.AddHangfire(config => config.UseInMemoryStorage());
        // One worker: the embedding jobs of a knowledge base save it version-guarded, so they run in turn.
        services.AddHangfireServer(options => options.WorkerCount = 1);

        // Gemini's requests go to the host that the Gemini:BaseUrl setting names.
        var geminiBaseUrl = new Uri(configuration["Gemini:BaseUrl"]!);
        services.AddTransient(_ => new HttpClient(new RedirectHandler(geminiBaseUrl)));
        services.AddSingleton<EventRecorder>();
        services.AddSingleton<INotificationPublisher, RecordingPublisher>();
    }

    /// <summary>
    /// The module's own start, which refuses without a licence, then what it registers after the
    /// licence check, so the example runs behind the check.
    /// </summary>
    private static void AddModuleBehindLicence(IServiceCollection services, IConfiguration configuration)
    {
        services.AddAIChatBotModule(configuration);

        services.AddSingleton(configuration.GetSection("AIChatBot").Get<AIChatBotSettings>()!);
        services.RegisterHandlers(typeof(Startup));
        services.AddScoped<AIChatBotDbContext>();
        services.AddDomainServices();
        services.AddServices();
        services.AddMappingProfileFromAssemblyContaining<MappingProfile>();
        services.RegisterBaseModule(typeof(Startup).Assembly);
        services.AddValidatorsFromAssembly(typeof(Startup).Assembly, ServiceLifetime.Scoped);

        // The users the platform knows, from the settings.
        services.AddSingleton(sp =>
        {
            var users = new UserDirectory();
            foreach (var user in configuration.GetSection("Platform:Users").GetChildren())
                users.Add(user.Key, user.Value!);
            return users;
        });
    }

    /// <inheritdoc />
    public async ValueTask DisposeAsync()
    {
        await Host.StopAsync();
        Host.Dispose();
        foreach (var standIn in _standIns)
            await standIn.DisposeAsync();
    }

    private sealed class AsyncDisposable(Action dispose) : IAsyncDisposable
    {
        public ValueTask DisposeAsync()
        {
            dispose();
            return ValueTask.CompletedTask;
        }
    }

    /// <summary>Sends each request to the base URL's scheme, host and port, keeping its path and query.</summary>
    private sealed class RedirectHandler(Uri baseUrl) : DelegatingHandler(new HttpClientHandler())
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = new UriBuilder(request.RequestUri!) { Scheme = baseUrl.Scheme, Host = baseUrl.Host, Port = baseUrl.Port }.Uri;
            return base.SendAsync(request, cancellationToken);
        }
    }

    /// <summary>Records each published event, then hands it to its handlers one after another.</summary>
    private sealed class RecordingPublisher(EventRecorder recorder) : INotificationPublisher
    {
        public async Task Publish(IEnumerable<NotificationHandlerExecutor> handlerExecutors, INotification notification, CancellationToken cancellationToken)
        {
            recorder.Record(notification);
            foreach (var handler in handlerExecutors)
                await handler.HandlerCallback(notification, cancellationToken);
        }
    }
}

/// <summary>The events the module published.</summary>
public sealed class EventRecorder
{
    private readonly List<INotification> _events = [];

    /// <summary>Called for each event as it is published.</summary>
    public event Action<INotification>? Published;

    /// <summary>A copy of the events so far.</summary>
    public IReadOnlyList<INotification> All { get { lock (_events) return [.. _events]; } }

    internal void Record(INotification notification)
    {
        lock (_events) _events.Add(notification);
        Published?.Invoke(notification);
    }
}
