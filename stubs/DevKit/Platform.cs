// Plain stand-ins for the host platform's services that this module only consumes: the current
// user, the user directory, the billing plans (empty: unpaid, until a test adds one) and the file store.
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Contracts.Models;
using SeldeLia.DevKit.Contracts.Services;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.Platform;

/// <summary>The signed-in user; anonymous until a host sets one.</summary>
public sealed class CurrentUser : ICurrentUser
{
    /// <inheritdoc />
    public string UserId { get; set; } = "";
    /// <summary>The permissions the user holds.</summary>
    public HashSet<string> Permissions { get; } = [];
    /// <inheritdoc />
    public bool IsAuthenticated() => UserId.Length > 0;
    /// <inheritdoc />
    public bool HasPermission(string permission) => Permissions.Contains(permission);
}

/// <summary>The platform's users: id and e-mail.</summary>
public sealed class UserDirectory : IUserAccessorService
{
    private readonly ConcurrentDictionary<string, string> _emails = new();

    /// <summary>Adds or replaces a user.</summary>
    public void Add(string userId, string email) => _emails[userId] = email;

    /// <inheritdoc />
    public Task<string> GetEmailByUserIdIfExists(string userId) =>
        Task.FromResult(userId is not null && _emails.TryGetValue(userId, out var email) ? email : "");

    /// <inheritdoc />
    public Task<string> GetUserIdByEmailIfExists(string email) =>
        Task.FromResult(_emails.FirstOrDefault(u => string.Equals(u.Value, email, StringComparison.OrdinalIgnoreCase)).Key ?? "");
}

/// <summary>The billing module's plans. It holds none until a test's own call adds one.</summary>
public sealed class PlanCatalog : IPlanAccessorService
{
    private readonly ConcurrentDictionary<string, GetPlanContractDto> _plans = new();

    /// <summary>Adds a plan; only tests call this.</summary>
    public void Add(GetPlanContractDto plan) => _plans[plan.Id] = plan;

    /// <inheritdoc />
    public Task<Result<GetPlanContractDto>> GetPlanById(string planId) =>
        Task.FromResult(planId is not null && _plans.TryGetValue(planId, out var plan)
            ? Result<GetPlanContractDto>.Success(plan)
            : Result<GetPlanContractDto>.Failure([$"Plan '{planId}' was not found."]));

    /// <inheritdoc />
    public Task<string> GetPlanDisplayNameById(string planId) =>
        Task.FromResult(planId is not null && _plans.TryGetValue(planId, out var plan) ? plan.DisplayName : "");
}

/// <summary>The file store: files kept in memory under URLs of the form "/files/{id}/{name}".</summary>
public sealed class FileStore : IFileService
{
    private readonly ConcurrentDictionary<string, string> _files = new();

    /// <inheritdoc />
    public Task<string> SaveBase64File(string base64, string fileName)
    {
        Convert.FromBase64String(base64);
        var url = $"/files/{Guid.NewGuid():N}/{fileName}";
        _files[url] = base64;
        return Task.FromResult(url);
    }

    /// <inheritdoc />
    public Task<string> GetBase64FromFileUrl(string fileUrl) =>
        Task.FromResult(_files.TryGetValue(fileUrl, out var base64) ? base64 : "");
}

/// <summary>Registration of the platform stand-ins by a host.</summary>
public static class PlatformStandInExtensions
{
    /// <summary>Registers the settings and the stand-ins as singletons.</summary>
    public static IServiceCollection AddPlatformStandIns(this IServiceCollection services, ApplicationSettings settings)
    {
        services.AddSingleton(settings);
        services.AddSingleton<CurrentUser>().AddSingleton<ICurrentUser>(sp => sp.GetRequiredService<CurrentUser>());
        services.AddSingleton<UserDirectory>().AddSingleton<IUserAccessorService>(sp => sp.GetRequiredService<UserDirectory>());
        services.AddSingleton<PlanCatalog>().AddSingleton<IPlanAccessorService>(sp => sp.GetRequiredService<PlanCatalog>());
        services.AddSingleton<FileStore>().AddSingleton<IFileService>(sp => sp.GetRequiredService<FileStore>());
        return services;
    }
}
