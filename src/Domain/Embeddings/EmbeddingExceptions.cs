/*
 * Factory methods that build DomainException instances for embedding errors and validation
 * failures. Each method pairs a message key looked up in CoreResource with an optional placeholder
 * from AIChatBotResource, so callers get a ready exception instead of composing messages
 * themselves.
 */
using SeldeLia.DevKit.AIChatBot.Resources;
using SeldeLia.DevKit.Core.Exceptions;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.Domain.Exceptions;

namespace SeldeLia.DevKit.AIChatBot.Domain.Embeddings;

internal static class EmbeddingExceptions
{
    #region Errors

    /// <summary>
    /// The method's own name serves as the message key, and no placeholders are passed.
    /// </summary>
    internal static DomainException SystemNameMustContainOnlyAlphanumericAndUnderscore()
    {
        return new(nameof(SystemNameMustContainOnlyAlphanumericAndUnderscore), typeof(CoreResource), null);
    }

    #endregion

    #region Validations

    /// <summary>
    /// The required-field checks share the generic "Required" key. Only the placeholder resource
    /// differs, and it names which field is missing.
    /// </summary>
    public static DomainException DocumentTitleIsRequired() 
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.Title, typeof(AIChatBotResource))]);

    public static DomainException DocumentFileNameIsRequired() 
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.FileName, typeof(AIChatBotResource))]);

    public static DomainException DisplayNameIsRequired()
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.DisplayName, typeof(AIChatBotResource))]);

    public static DomainException SystemNameIsRequired()
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);

    /// <summary>
    /// Both uniqueness errors reuse one key. That key string must match the CoreResource entry
    /// exactly, casing included.
    /// </summary>
    public static DomainException DisplayNameMustBeUnique()
        => new("ALready_Exists", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.DisplayName, typeof(AIChatBotResource))]);

    public static DomainException SystemNameMustBeUnique()
        => new("ALready_Exists", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName, typeof(AIChatBotResource))]);

    /// <summary>
    /// The can-not-be-changed errors also pass the "Required" key, but their placeholder holds a
    /// whole message resource rather than a field name.
    /// </summary>
    public static DomainException SystemNameCanNotBeChanged()
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.SystemName_CanNot_Be_Changed, typeof(AIChatBotResource))]);

    public static DomainException DimensionCanNotBeChanged()
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.Dimension_CanNot_Be_Changed, typeof(AIChatBotResource))]);

    public static DomainException DistanceMetricCanNotBeChanged()
        => new("Required", typeof(CoreResource),
            [MessagePlaceholder.CreateResource(AIChatBotResource.DistanceMetric_CanNot_Be_Changed, typeof(AIChatBotResource))]);

    #endregion
}
