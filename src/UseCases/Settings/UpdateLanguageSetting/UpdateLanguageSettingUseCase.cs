/*
 * Handles UpdateLanguageSettingRequest by loading the user's bot settings or creating defaults,
 * setting the new language and saving. It then publishes the settings' domain events and returns
 * the settings id.
 */
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using MediatR;
using Microsoft.Extensions.Logging;


namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.UpdateLanguageSetting;

internal class UpdateLanguageSettingUseCase(
    IRequestDispatcher requestDispatcher,
    ILogger<UpdateLanguageSettingUseCase> logger,
    ISettingRepository settingRepository
) : BaseCommandHandler(requestDispatcher, logger), IRequestHandler<UpdateLanguageSettingRequest, CommandResult>
{
    private readonly ISettingRepository _settingRepository = settingRepository;
    
    public async Task<CommandResult> Handle(UpdateLanguageSettingRequest request, CancellationToken cancellationToken)
    {
        var settings = await _settingRepository.GetUserBotSettings(request.UserId, request.BotId);
        
        if(settings is null)
        {
            settings = Setting.CreateDefault(request.BotId, request.UserId);
            // With no stored record, defaults are added first so the following update has a record
            // to write; the new record is therefore saved twice.
            await _settingRepository.AddAsync(settings);
        }
        
        settings.UpdateLanguage(request.Language);
        
        await _settingRepository.UpdateAsync(settings);
        // Publishing follows the update, so a throwing save stops the handler before any event
        // goes out.
        PublishDomainEventsAsync(settings.GetDomainEvents());
        
        return CommandResult.Create("", settings.Id);
        
    }
}
