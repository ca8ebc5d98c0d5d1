/*
 * Handles ToggleChatReviewSettingRequest by loading the user's bot settings, or creating defaults,
 * then toggling chat review. The result is saved, the events are published and the settings id is
 * returned.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using MediatR;
using Microsoft.Extensions.Logging;


namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.ToggleChatReviewSetting;

internal class ToggleChatReviewSettingUseCase(
    IRequestDispatcher requestDispatcher,
    ILogger<ToggleChatReviewSettingUseCase> logger,
    ISettingRepository settingRepository
) : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<ToggleChatReviewSettingRequest, CommandResult>
{
    private readonly ISettingRepository _settingRepository = settingRepository;
    
    public async Task<CommandResult> Handle(ToggleChatReviewSettingRequest request, CancellationToken cancellationToken)
    {
        var settings = await _settingRepository.GetUserBotSettings(request.UserId, request.BotId);
        
        if(settings is null)
        {
            settings = Setting.CreateDefault(request.BotId, request.UserId);
            // A missing record is added first with default values. The toggle then inverts that
            // default, and the following update writes the same record a second time.
            await _settingRepository.AddAsync(settings);
        }
        
        settings.ToggleChatReview();
        
        await _settingRepository.UpdateAsync(settings);
        // Events are published after the update returns, so a failed save publishes nothing.
        PublishDomainEventsAsync(settings.GetDomainEvents());
        
        return CommandResult.Create("", settings.Id);
        
    }
}
