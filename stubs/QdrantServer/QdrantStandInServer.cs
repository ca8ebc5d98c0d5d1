// Stand-in for a Qdrant server: hosts QdrantService over gRPC without TLS (h2c) on 127.0.0.1 with Kestrel,
// binding the Qdrant method names by hand because Qdrant.Client ships no server base class.
using System.Net;
using Google.Protobuf;
using Grpc.AspNetCore.Server.Model;
using Grpc.Core;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Qdrant.Client.Grpc;

namespace QdrantServer;

public sealed class QdrantStandInServer : IAsyncDisposable, IDisposable
{
	private readonly WebApplication _app;

	private QdrantStandInServer(WebApplication app, int port)
	{
		_app = app;
		Port = port;
	}

	public int Port { get; }

	/// <summary>Starts the server on 127.0.0.1; port 0 picks a free port (see <see cref="Port"/>).</summary>
	public static async Task<QdrantStandInServer> StartAsync(int port = 0)
	{
		// The empty builder reads no appsettings or environment, so a host's Kestrel settings can't leak in.
		var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
		builder.WebHost.UseKestrelCore().ConfigureKestrel(o =>
			o.Listen(IPAddress.Loopback, port, l => l.Protocols = HttpProtocols.Http2));
		builder.Logging.AddConsole().SetMinimumLevel(LogLevel.Warning);
		builder.Services.AddSingleton<IHostLifetime, NoSignalHandling>(); // the hosting process owns Ctrl+C and SIGTERM
		builder.Services.AddGrpc();
		builder.Services.AddSingleton<QdrantService>();
		builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<IServiceMethodProvider<QdrantService>, Methods>());
		var app = builder.Build();
		app.MapGrpcService<QdrantService>();
		await app.StartAsync();
		var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
		return new QdrantStandInServer(app, new Uri(address).Port);
	}

	public async ValueTask DisposeAsync()
	{
		await _app.StopAsync();
		await _app.DisposeAsync();
	}

	public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

	private sealed class NoSignalHandling : IHostLifetime
	{
		public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
		public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
	}

	private sealed class Methods : IServiceMethodProvider<QdrantService>
	{
		public void OnServiceMethodDiscovery(ServiceMethodProviderContext<QdrantService> c)
		{
			// Only these seven Qdrant RPCs are bound. Any other call, such as retrieving or
			// counting points, gets gRPC status Unimplemented, where a Qdrant server would serve
			// it.
			Add<CollectionExistsRequest, CollectionExistsResponse>(c, "qdrant.Collections", "CollectionExists", (s, r) => s.CollectionExists(r));
			Add<CreateCollection, CollectionOperationResponse>(c, "qdrant.Collections", "Create", (s, r) => s.Create(r));
			Add<DeleteCollection, CollectionOperationResponse>(c, "qdrant.Collections", "Delete", (s, r) => s.Delete(r));
			Add<CreateFieldIndexCollection, PointsOperationResponse>(c, "qdrant.Points", "CreateFieldIndex", (s, r) => s.CreateFieldIndex(r));
			Add<UpsertPoints, PointsOperationResponse>(c, "qdrant.Points", "Upsert", (s, r) => s.Upsert(r));
			Add<SearchPoints, SearchResponse>(c, "qdrant.Points", "Search", (s, r) => s.Search(r));
			Add<DeletePoints, PointsOperationResponse>(c, "qdrant.Points", "Delete", (s, r) => s.Delete(r));
		}

		private static void Add<TReq, TResp>(ServiceMethodProviderContext<QdrantService> c, string service, string name, Func<QdrantService, TReq, TResp> handler)
			where TReq : class, IMessage<TReq>, new() where TResp : class, IMessage<TResp>, new()
		{
			var method = new Method<TReq, TResp>(MethodType.Unary, service, name, Marshaller<TReq>(), Marshaller<TResp>());
			c.AddUnaryMethod(method, [], (s, request, _) => Task.FromResult(handler(s, request)));
		}

		private static Marshaller<T> Marshaller<T>() where T : class, IMessage<T>, new()
		{
			var parser = new MessageParser<T>(() => new T());
			return Marshallers.Create(m => m.ToByteArray(), parser.ParseFrom);
		}
	}
}
