// Stand-in for the platform framework's application layer (SeldeLia.DevKit.Application.*): commands,
// queries and their handlers, the request dispatcher on MediatR with DataAnnotations validation and
// localized failures, application services and module registration. Written from the module's callers.
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using AutoMapper;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.Domain.Events;
using SeldeLia.DevKit.Domain.Services;
using SeldeLia.DevKit.Infrastructure.Services;

namespace SeldeLia.DevKit.Application.Commands
{
    /// <summary>A request that changes state and answers with a <see cref="CommandResult"/>.</summary>
    public abstract class BaseCommand : IRequest<CommandResult> { }

    /// <summary>Base of the command handlers: logging, access checks and event publishing.</summary>
    public abstract class BaseCommandHandler(IRequestDispatcher requestDispatcher, ILogger logger)
    {
        /// <summary>The dispatcher that publishes the events.</summary>
        protected readonly IRequestDispatcher _requestDispatcher = requestDispatcher;
        /// <summary>The handler's logger.</summary>
        protected readonly ILogger _logger = logger;

        /// <summary>Publishes the domain events of a saved aggregate, in order.</summary>
        protected async Task PublishDomainEventsAsync(IEnumerable<IDomainEvent> domainEvents, CancellationToken cancellationToken = default)
        {
            foreach (var domainEvent in domainEvents.ToList())
                await _requestDispatcher.PublishEvent(domainEvent, cancellationToken);
        }

        /// <summary>Throws access denied unless the current user owns the record or holds the permission.</summary>
        protected static void EnsureUserHasAccess(string ownerId, ICurrentUser currentUser, string permission) =>
            AccessGuard.Ensure(ownerId == currentUser.UserId || currentUser.HasPermission(permission));
    }
}

namespace SeldeLia.DevKit.Application.Queries
{
    /// <summary>Options of a query.</summary>
    public class QueryOptions { }

    /// <summary>A request that reads state.</summary>
    public abstract class BaseQuery<T>(QueryOptions? options = null) : IRequest<T>
    {
        /// <summary>The options the query was sent with.</summary>
        public QueryOptions Options { get; } = options ?? new QueryOptions();
    }

    /// <summary>Keeps a query's result out of the logs.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DoNotLogQueryResultAttribute : Attribute { }

    /// <summary>Base of the query handlers: mapping, logging and access checks.</summary>
    public abstract class BaseQueryHandler(IMapper mapper, ILogger logger)
    {
        /// <summary>The mapper to DTOs.</summary>
        protected readonly IMapper _mapper = mapper;
        /// <summary>The handler's logger.</summary>
        protected readonly ILogger _logger = logger;

        /// <summary>Throws access denied unless the current user owns the record or holds the permission.</summary>
        protected static void EnsureUserHasAccess(string ownerId, ICurrentUser currentUser, string permission) =>
            AccessGuard.Ensure(ownerId == currentUser.UserId || currentUser.HasPermission(permission));

        /// <summary>Throws access denied unless the record belongs to the given user.</summary>
        protected static void EnsureUserHasAccess(string ownerId, string userId) => AccessGuard.Ensure(ownerId == userId);
    }

    internal static class AccessGuard
    {
        public static void Ensure(bool allowed)
        {
            if (!allowed)
                throw new Exceptions.ApplicationException(nameof(CoreResource.Access_Denied), typeof(CoreResource));
        }
    }
}

namespace SeldeLia.DevKit.Application.Exceptions
{
    /// <summary>A failure of a use case, with a localized message.</summary>
    public class ApplicationException(string messageKey, Type resourceType, List<MessagePlaceholder>? placeholders = null)
        : LocalizedException(messageKey, resourceType, placeholders);
}

namespace SeldeLia.DevKit.Application.Services
{
    /// <summary>Sends commands and queries to their handlers and publishes events.</summary>
    public interface IRequestDispatcher
    {
        /// <summary>Validates and runs a command.</summary>
        Task<Result<CommandResult>> SendCommand(BaseCommand command, CancellationToken cancellationToken = default);
        /// <summary>Validates and runs a query.</summary>
        Task<Result<T>> SendQuery<T>(BaseQuery<T> query, CancellationToken cancellationToken = default);
        /// <summary>Publishes an event to every handler of it.</summary>
        Task PublishEvent(INotification notification, CancellationToken cancellationToken = default);
    }

    /// <summary>Base of the application services that forward to the dispatcher.</summary>
    public abstract class ApplicationService(IRequestDispatcher requestDispatcher)
    {
        /// <summary>The dispatcher.</summary>
        protected readonly IRequestDispatcher _requestDispatcher = requestDispatcher;
    }

    /// <summary>Symmetric encryption of secrets such as API keys.</summary>
    public interface IEncryptionService
    {
        /// <summary>The cipher text of the plain text.</summary>
        string EncryptText(string? plainText);
        /// <summary>The plain text of the cipher text.</summary>
        string DecryptText(string? cipherText);
    }

    /// <summary>The signed-in user of the current request.</summary>
    public interface ICurrentUser
    {
        /// <summary>The user's id, empty when nobody is signed in.</summary>
        string UserId { get; }
        /// <summary>True when a user is signed in.</summary>
        bool IsAuthenticated();
        /// <summary>True when the user holds the permission.</summary>
        bool HasPermission(string permission);
    }

    /// <summary>The platform's file store.</summary>
    public interface IFileService
    {
        /// <summary>Stores a file given as base64 and answers its URL.</summary>
        Task<string> SaveBase64File(string base64, string fileName);
        /// <summary>The base64 content of a stored file.</summary>
        Task<string> GetBase64FromFileUrl(string fileUrl);
    }

    /// <summary>
    /// The dispatcher on MediatR: each command, query and event is handled in a DI scope of its own, as
    /// messages on the platform are, so work a handler leaves running outlives the caller's scope.
    /// Commands and queries are validated with DataAnnotations first; failures become results.
    /// </summary>
    internal sealed class RequestDispatcher(IServiceScopeFactory scopeFactory, ILogger<RequestDispatcher> logger)
        : IRequestDispatcher
    {
        public Task<Result<CommandResult>> SendCommand(BaseCommand command, CancellationToken cancellationToken = default) =>
            Run(command, (mediator, ct) => mediator.Send(command, ct), cancellationToken);

        public Task<Result<T>> SendQuery<T>(BaseQuery<T> query, CancellationToken cancellationToken = default) =>
            Run(query, (mediator, ct) => mediator.Send(query, ct), cancellationToken);

        public async Task PublishEvent(INotification notification, CancellationToken cancellationToken = default)
        {
            using var scope = scopeFactory.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IMediator>().Publish(notification, cancellationToken);
        }

        private async Task<Result<T>> Run<T>(object request, Func<IMediator, CancellationToken, Task<T>> handle, CancellationToken cancellationToken)
        {
            using var scope = scopeFactory.CreateScope();
            var errors = new List<ValidationResult>();
            if (!Validator.TryValidateObject(request, new ValidationContext(request, scope.ServiceProvider, null), errors, true))
                return Result<T>.Failure(errors.Select(e => e.ErrorMessage ?? ""));
            try
            {
                return Result<T>.Success(await handle(scope.ServiceProvider.GetRequiredService<IMediator>(), cancellationToken));
            }
            catch (LocalizedException ex)
            {
                logger.LogWarning("{Request} failed: {Message}", request.GetType().Name, ex.Message);
                return Result<T>.Failure([ex.Message]);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                logger.LogError(ex, "{Request} failed", request.GetType().Name);
                return Result<T>.Failure([ex.Message]);
            }
        }
    }
}

namespace SeldeLia.DevKit.Application.Extensions
{
    /// <summary>Registration of a module's parts.</summary>
    public static class ModuleRegistrationExtensions
    {
        /// <summary>Registers the MediatR handlers of the assembly holding the type.</summary>
        public static IServiceCollection RegisterHandlers(this IServiceCollection services, Type type) =>
            services.AddMediatR(cfg => cfg.RegisterServicesFromAssembly(type.Assembly));

        /// <summary>Registers the platform services every module relies on (dispatcher, culture, encryption).</summary>
        public static IServiceCollection RegisterBaseModule(this IServiceCollection services, Assembly assembly)
        {
            services.TryAddScoped<IRequestDispatcher, RequestDispatcher>();
            services.TryAddSingleton<ICulture, Culture>();
            services.TryAddSingleton<IEncryptionService, AesEncryptionService>();
            return services;
        }
    }
}
