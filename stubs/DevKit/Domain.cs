// Stand-in for the platform framework's domain layer (SeldeLia.DevKit.Domain.*): entities and
// aggregates with id, version, creation time and domain events, value objects, domain exceptions,
// the base repository contract and the culture. Written from the module's callers.
using MediatR;
using MongoDB.Bson;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Domain.Events;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.Domain.Entities
{
    /// <summary>An object with an identity and a creation time.</summary>
    public abstract class Entity
    {
        /// <summary>Gives the entity a new id and the current time.</summary>
        protected Entity()
        {
            Id = ObjectId.GenerateNewId().ToString();
            CreationTime = Timestamp.Create(DateTime.UtcNow);
        }

        /// <summary>The entity's id.</summary>
        public string Id { get; protected set; }
        /// <summary>When the entity was made.</summary>
        public Timestamp CreationTime { get; protected set; }
        /// <summary>When the entity was last changed, if ever.</summary>
        public Timestamp? ModificationTime { get; protected set; }

        /// <summary>Stamps the current time as the last change.</summary>
        protected void UpdateModificationTime() => ModificationTime = Timestamp.Create(DateTime.UtcNow);
    }

    /// <summary>The root of a consistency boundary: versioned, raising domain events.</summary>
    public abstract class AggregateRoot : Entity
    {
        // A field, not a property, so that the events are never stored.
        private List<IDomainEvent>? _domainEvents;

        /// <summary>Stored version, raised by each guarded save.</summary>
        public long Version { get; set; }

        /// <summary>The events raised since the aggregate was loaded or made.</summary>
        public IReadOnlyList<IDomainEvent> GetDomainEvents() => _domainEvents ?? [];

        /// <summary>Checks the aggregate's invariants; the repositories call it before a save.</summary>
        public void EnsureInvariants() => CheckInvariants();

        /// <summary>Queues an event to publish after the save.</summary>
        protected void AddDomainEvent(IDomainEvent domainEvent) => (_domainEvents ??= []).Add(domainEvent);

        /// <summary>Marks a change, named for the event it raised, by stamping the modification time.</summary>
        protected void TrackChange(string change) => UpdateModificationTime();

        /// <summary>Throws when the aggregate is in a state it must never be saved in.</summary>
        protected abstract void CheckInvariants();
    }
}

namespace SeldeLia.DevKit.Domain.Events
{
    /// <summary>Something that happened in the domain, published to the handlers in process.</summary>
    public interface IDomainEvent : INotification { }
}

namespace SeldeLia.DevKit.Domain.Exceptions
{
    /// <summary>A broken domain rule, with a localized message.</summary>
    public class DomainException(string messageKey, Type? resourceType, List<MessagePlaceholder>? placeholders = null)
        : LocalizedException(messageKey, resourceType, placeholders)
    {
        /// <summary>A domain error whose message is given as plain text.</summary>
        public DomainException(string message) : this(message, null) { }
    }
}

namespace SeldeLia.DevKit.Domain.ValueObjects
{
    /// <summary>A value compared by its content that checks its own rules.</summary>
    public abstract record BaseValueObject
    {
        /// <summary>Throws when the value breaks a rule.</summary>
        protected abstract void CheckPolicies();
    }

    /// <summary>A UTC point in time, stored with its calendar day so queries can group by it.</summary>
    public record Timestamp : BaseValueObject
    {
        private Timestamp(DateTime dateTime)
        {
            DateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            (Year, Month, Day) = (DateTime.Year, DateTime.Month, DateTime.Day);
        }

        /// <summary>The time in UTC.</summary>
        public DateTime DateTime { get; private set; }
        /// <summary>The UTC year.</summary>
        public int Year { get; private set; }
        /// <summary>The UTC month.</summary>
        public int Month { get; private set; }
        /// <summary>The UTC day of the month.</summary>
        public int Day { get; private set; }

        /// <summary>A timestamp of the given time, taken as UTC.</summary>
        public static Timestamp Create(DateTime utcDateTime) => new(utcDateTime);

        /// <summary>The same point in time in the server's local time zone (the day fields stay UTC).</summary>
        public Timestamp ToLocalTime() => this with { DateTime = DateTime.ToLocalTime() };

        /// <inheritdoc />
        protected override void CheckPolicies() { }
    }
}

namespace SeldeLia.DevKit.Domain.Services
{
    /// <summary>Storage of one kind of aggregate.</summary>
    public interface IBaseAggregateRepository<T> where T : Entities.AggregateRoot
    {
        /// <summary>The aggregate with this id, or null.</summary>
        Task<T?> GetByIdAsync(string id);
        /// <summary>All the aggregates.</summary>
        Task<IEnumerable<T>> GetListAsync();
        /// <summary>Stores a new aggregate.</summary>
        Task AddAsync(T entity);
        /// <summary>Stores the aggregate over its earlier state.</summary>
        Task UpdateAsync(T entity);
        /// <summary>Stores the aggregate only while its stored version is still the one read.</summary>
        Task ConcurrencySafeUpdateAsync(T entity, long version);
        /// <summary>Removes the aggregate with this id.</summary>
        Task DeleteAsync(string id);
    }

    /// <summary>The cultures of the current request.</summary>
    public interface ICulture
    {
        /// <summary>The name of the current UI culture, e.g. "en-US".</summary>
        string GetCurrentCultureName();
        /// <summary>The name of the platform's default culture.</summary>
        string GetDefaultCultureName();
    }
}
