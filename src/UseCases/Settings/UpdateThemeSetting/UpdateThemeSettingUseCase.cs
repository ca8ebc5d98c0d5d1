/*
 * Handles UpdateThemeSettingRequest by loading the user's bot settings or creating defaults,
 * applying the requested theme and saving. It then publishes the settings' domain events and
 * returns the settings id.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using MediatR;
using Microsoft.Extensions.Logging;


namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.UpdateThemeSetting;

internal class UpdateThemeSettingUseCase(
    IRequestDispatcher requestDispatcher,
    ILogger<UpdateThemeSettingUseCase> logger,
    ISettingRepository settingRepository
) : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<UpdateThemeSettingRequest, CommandResult>
{
    private readonly ISettingRepository _settingRepository = settingRepository;
    
    public async Task<CommandResult> Handle(UpdateThemeSettingRequest request, CancellationToken cancellationToken)
    {
        var settings = await _settingRepository.GetUserBotSettings(request.UserId, request.BotId);
        
        if(settings is null)
        {
            settings = Setting.CreateDefault(request.BotId, request.UserId);
            // The default record is added before the theme change, then written again by the
            // update below.
            await _settingRepository.AddAsync(settings);
        }
        
        settings.UpdateTheme(request.Theme);
        
        await _settingRepository.UpdateAsync(settings);
        // Events are published only after the update call returns.
        PublishDomainEventsAsync(settings.GetDomainEvents());
        
        return CommandResult.Create("", settings.Id);
        
    }
}
