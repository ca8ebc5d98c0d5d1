// Stand-in for the platform framework's core (SeldeLia.DevKit.Core.*): results, helpers, string
// extensions, localized exceptions and the shared resource. Written from the module's callers.
using System.Globalization;
using System.Net.Mail;
using System.Resources;
using System.Text.RegularExpressions;

namespace SeldeLia.DevKit.Core.Helpers
{
    /// <summary>Outcome of a dispatched request: the value, or the localized messages of the failure.</summary>
    public class Result<T>
    {
        /// <summary>True when the request ran to its end.</summary>
        public bool IsSuccess { get; init; }
        /// <summary>The handler's answer on success.</summary>
        public T Value { get; init; } = default!;
        /// <summary>The localized messages of a failure.</summary>
        public IReadOnlyList<string> Errors { get; init; } = [];

        /// <summary>A successful result holding the value.</summary>
        public static Result<T> Success(T value) => new() { IsSuccess = true, Value = value };
        /// <summary>A failed result holding the messages.</summary>
        public static Result<T> Failure(IEnumerable<string> errors) => new() { Errors = errors.ToList() };
    }

    /// <summary>What a command hands back: a message and the id of the entity it touched.</summary>
    public class CommandResult
    {
        /// <summary>Optional message of the handler.</summary>
        public string Message { get; init; } = "";
        /// <summary>Id of the created or changed entity.</summary>
        public string EntityId { get; init; } = "";

        /// <summary>Creates a command result.</summary>
        public static CommandResult Create(string message = "", string entityId = "") => new() { Message = message, EntityId = entityId };
    }

    /// <summary>Sort direction of a search.</summary>
    public enum SortOrder { Ascending, Descending }

    /// <summary>Shared constants.</summary>
    public static class Constants
    {
        /// <summary>The empty string.</summary>
        public const string EmptyString = "";
    }

    /// <summary>Input checks shared by the modules.</summary>
    public static class InputValidator
    {
        /// <summary>True when the text is a single e-mail address.</summary>
        public static bool IsValidEmail(string text) =>
            MailAddress.TryCreate(text, out var address) && address.Address == text && text.Contains('.');
    }
}

namespace SeldeLia.DevKit.Core.Extensions
{
    /// <summary>Object helpers.</summary>
    public static class ObjectExtensions
    {
        /// <summary>True when the value is null.</summary>
        public static bool IsNull(this object? value) => value is null;
    }

    /// <summary>Date helpers.</summary>
    public static class DateTimeExtensions
    {
        /// <summary>The day as a short label: month and day, with the year when the range spans years.</summary>
        public static string ToShortDateString(this DateTime date, DateTime from, DateTime to) =>
            date.ToString(from.Year == to.Year ? "MM/dd" : "yyyy/MM/dd", CultureInfo.InvariantCulture);
    }
}

namespace SeldeLia.DevKit.Core.Extensions.StringExtensions
{
    /// <summary>String helpers.</summary>
    public static class StringExtension
    {
        /// <summary>True when the text is null, empty or only white space.</summary>
        public static bool IsNullOrEmptyOrWhiteSpace(this string? text) => string.IsNullOrWhiteSpace(text);

        /// <summary>True when the text is made only of letters, digits and underscores.</summary>
        public static bool IsAlphanumericAndUnderscore(this string? text) =>
            !string.IsNullOrEmpty(text) && Regex.IsMatch(text, "^[A-Za-z0-9_]+$");
    }
}

namespace SeldeLia.DevKit.Core.Attributes
{
    /// <summary>Keeps a request property out of the logs.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DoNotLogAttribute : Attribute { }
}

namespace SeldeLia.DevKit.Core.Exceptions
{
    /// <summary>A value put into a localized message: a resource entry or plain text.</summary>
    public sealed class MessagePlaceholder
    {
        private MessagePlaceholder(string text, Type? resourceType) { Text = text; ResourceType = resourceType; }

        /// <summary>The resource key, or the text itself.</summary>
        public string Text { get; }
        /// <summary>The resource that holds the key, when there is one.</summary>
        public Type? ResourceType { get; }

        /// <summary>A placeholder looked up in a resource; text that is no key stays as it is.</summary>
        public static MessagePlaceholder CreateResource(string key, Type resourceType) => new(key, resourceType);
        /// <summary>A placeholder shown as given.</summary>
        public static MessagePlaceholder CreatePlainText(string text) => new(text, null);

        /// <summary>The text in the current UI culture.</summary>
        public string Resolve() => ResourceType is null ? Text : LocalizedException.Lookup(ResourceType, Text) ?? Text;
    }

    /// <summary>An exception whose message is a resource entry filled with placeholders.</summary>
    public abstract class LocalizedException(string messageKey, Type? resourceType, List<MessagePlaceholder>? placeholders)
        : Exception(messageKey)
    {
        /// <summary>The resource key of the message.</summary>
        public string MessageKey { get; } = messageKey;
        /// <summary>The resource that holds the key; without one the key is the message.</summary>
        public Type? ResourceType { get; } = resourceType;
        /// <summary>The values put into the message, in order.</summary>
        public IReadOnlyList<MessagePlaceholder> Placeholders { get; } = placeholders ?? [];

        /// <inheritdoc />
        public override string Message
        {
            get
            {
                var template = (ResourceType is null ? null : Lookup(ResourceType, MessageKey)) ?? MessageKey;
                var values = Placeholders.Select(p => (object)p.Resolve()).ToArray();
                return values.Length == 0 ? template : string.Format(CultureInfo.CurrentCulture, template, values);
            }
        }

        internal static string? Lookup(Type resourceType, string key)
        {
            var manager = resourceType.GetProperty("ResourceManager")?.GetValue(null) as ResourceManager;
            try { return manager?.GetString(key, CultureInfo.CurrentUICulture); }
            catch (MissingManifestResourceException) { return null; }
        }
    }
}

namespace SeldeLia.DevKit.Core.Resources
{
    /// <summary>The platform's shared messages (Resources/CoreResource.resx).</summary>
    public class CoreResource
    {
        private static ResourceManager? _resourceManager;

        /// <summary>The resource manager of the shared messages.</summary>
        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("SeldeLia.DevKit.Core.Resources.CoreResource", typeof(CoreResource).Assembly);

        /// <summary>"The {0} field is required."</summary>
        public static string Required => ResourceManager.GetString(nameof(Required))!;
        /// <summary>"{0} '{1}' was not found."</summary>
        public static string Record_Not_Found => ResourceManager.GetString(nameof(Record_Not_Found))!;
        /// <summary>"Access denied."</summary>
        public static string Access_Denied => ResourceManager.GetString(nameof(Access_Denied))!;
    }
}
