/*
 * Immutable domain event record carrying an id, a bot id and a user id.
 */
using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

public record ChatReviewDisallowed(
    string Id,
    string BotId,
    string UserId)
    : IDomainEvent;
