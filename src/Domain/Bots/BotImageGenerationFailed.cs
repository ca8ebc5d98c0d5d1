namespace SeldeLia.DevKit.AIChatBot.Domain.Bots;

/// <summary>
/// Domain event raised when image generation is refused or fails.
/// The finish reason and finish message are surfaced so consumers can react to the failure.
/// </summary>
public record BotImageGenerationFailed(string ModelName, string FinishReason, string FinishMessage) : SeldeLia.DevKit.Domain.Events.IDomainEvent;
