/*
 * Domain event raised when toggling turns chat review back on for a setting.
 */
using SeldeLia.DevKit.Domain.Events;

namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

public record ChatReviewAllowed(
    string Id,
    string BotId,
    string UserId
) : IDomainEvent;
