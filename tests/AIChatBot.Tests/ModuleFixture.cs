using Example;
using Microsoft.Extensions.DependencyInjection;

namespace AIChatBot.Tests;

/// <summary>
/// One host for all tests, joined as the example joins it: the stand-in servers in process, the
/// module behind the licence check, the seed data of Development.
/// </summary>
public sealed class ModuleFixture : IAsyncLifetime
{
    public ModuleHost Host { get; private set; } = null!;

    public async Task InitializeAsync() =>
        Host = await ModuleHost.StartAsync(["--environment", "Development", "--StandIns:StartInProcess", "true", "--StandIns:ModelServerPort", "0"]);

    public async Task DisposeAsync() => await Host.DisposeAsync();

    /// <summary>A service of a new scope.</summary>
    public T Get<T>() where T : notnull => Host.Services.CreateScope().ServiceProvider.GetRequiredService<T>();

    /// <summary>Moves an entity's creation time, as if it had been made then.</summary>
    public static T MadeAt<T>(T entity, DateTime utc) where T : SeldeLia.DevKit.Domain.Entities.Entity
    {
        typeof(SeldeLia.DevKit.Domain.Entities.Entity).GetProperty("CreationTime")!
            .SetValue(entity, SeldeLia.DevKit.Domain.ValueObjects.Timestamp.Create(utc));
        return entity;
    }

    /// <summary>A name no other test uses.</summary>
    public static string Unique(string prefix) => prefix + "_" + Guid.NewGuid().ToString("N")[..8];
}

[CollectionDefinition("Module")]
public sealed class ModuleCollection : ICollectionFixture<ModuleFixture>;
