// Stand-in for the platform's contracts (SeldeLia.DevKit.Contracts.*): the DTOs, settings, events
// and service interfaces shared between the platform and its modules. Written from the module's callers.
using MediatR;
using SeldeLia.DevKit.Contracts.Domain;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.Contracts.Dtos
{
    /// <summary>Base of the DTOs of stored entities.</summary>
    public class GetEntityDto
    {
        /// <summary>The entity's id.</summary>
        public string Id { get; set; }
        /// <summary>When the entity was made.</summary>
        public TimestampDto CreationTime { get; set; }
    }

    /// <summary>Paging, sorting, a term and a date range of a search.</summary>
    public class SearchInputDto
    {
        /// <summary>Free text to look for.</summary>
        public string? Term { get; set; }
        /// <summary>Page size.</summary>
        public int RecordsPerPage { get; set; } = 10;
        /// <summary>1-based page number.</summary>
        public int PageNumber { get; set; } = 1;
        /// <summary>Sort direction by creation time.</summary>
        public SortOrder SortOrder { get; set; } = SortOrder.Descending;
        /// <summary>Earliest creation time.</summary>
        public DateTime? FromDateTime { get; set; }
        /// <summary>Latest creation time.</summary>
        public DateTime? ToDateTime { get; set; }
    }

    /// <summary>One page of a search and the count of all matches.</summary>
    public class SearchOutputDto<T>
    {
        /// <summary>All the records that match.</summary>
        public long TotalRecords { get; set; }
        /// <summary>The records of the page.</summary>
        public IEnumerable<T> Items { get; set; } = [];
    }

    /// <summary>A point in time.</summary>
    public class TimestampDto
    {
        /// <summary>The time.</summary>
        public DateTime DateTime { get; set; }
    }

    /// <summary>A bot as other modules see it.</summary>
    public class GetBotContractDto : GetEntityDto
    {
        /// <summary>The bot's name shown to users.</summary>
        public string DisplayName { get; set; }
        /// <summary>The bot's unique system name.</summary>
        public string SystemName { get; set; }
    }

    /// <summary>A plan of the billing module.</summary>
    public class GetPlanContractDto : GetEntityDto
    {
        /// <summary>The plan's name.</summary>
        public string DisplayName { get; set; }
        /// <summary>Subscription or product.</summary>
        public PlanType Type { get; set; }
    }
}

namespace SeldeLia.DevKit.Contracts.Domain
{
    /// <summary>How a plan is sold.</summary>
    public enum PlanType { Subscription, Product }
}

namespace SeldeLia.DevKit.Contracts.Models
{
    /// <summary>The platform's application settings that modules read.</summary>
    public class ApplicationSettings
    {
        /// <summary>Settings that vary per site.</summary>
        public LocalizedSettings Localized { get; set; } = new();
        /// <summary>The secret the encryption key is derived from.</summary>
        public string EncryptionKey { get; set; } = "";
    }

    /// <summary>Settings that vary per site.</summary>
    public class LocalizedSettings
    {
        /// <summary>Base URL of stored files.</summary>
        public string StaticUrl { get; set; } = "";
    }

    /// <summary>The kind of a stored file.</summary>
    public enum FileType { Other, Image, Document }
}

namespace SeldeLia.DevKit.Contracts.Services
{
    /// <summary>Lookups of users kept by the platform.</summary>
    public interface IUserAccessorService
    {
        /// <summary>The user's e-mail, or empty when there is no such user.</summary>
        Task<string> GetEmailByUserIdIfExists(string userId);
        /// <summary>The id of the user with the e-mail, or empty.</summary>
        Task<string> GetUserIdByEmailIfExists(string email);
    }

    /// <summary>Lookups of plans kept by the billing module.</summary>
    public interface IPlanAccessorService
    {
        /// <summary>The plan, or a failure when there is none.</summary>
        Task<Result<GetPlanContractDto>> GetPlanById(string planId);
        /// <summary>The plan's name, or empty.</summary>
        Task<string> GetPlanDisplayNameById(string planId);
    }

    /// <summary>Lookups of this module's bots for other modules.</summary>
    public interface IBotAccessorService
    {
        /// <summary>The bot's display name, or null.</summary>
        Task<string> GetBotDisplayNameById(string botId);
    }
}

namespace SeldeLia.DevKit.Contracts.IntegrationEvents
{
    /// <summary>A user subscribed to a plan.</summary>
    public record SubscriptionCreated(string UserId, string SubscriptionId, string PlanId, DateTime EndUtcTime,
        Dictionary<string, string> Attributes) : INotification;

    /// <summary>A subscription was renewed for another period.</summary>
    public record SubscriptionRenewed(string UserId, string SubscriptionId, string PlanId, DateTime EndUtcTime,
        Dictionary<string, string> Attributes) : INotification;

    /// <summary>An order of a plan was paid.</summary>
    public record OrderConfirmed(string UserId, string OrderId, string PlanId, Dictionary<string, string> Attributes) : INotification;
}
