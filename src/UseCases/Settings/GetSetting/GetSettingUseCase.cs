/*
 * Answers GetSettingRequest by loading the user's settings for the bot and mapping them to a DTO.
 * When nothing is stored, it maps a default setting instead.
 */
using SeldeLia.DevKit.Application.Queries;
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Dtos.Settings;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Settings.GetSetting;

internal class GetSettingUseCase(IMapper mapper,
    ILogger<GetSettingUseCase> logger,
    ISettingRepository settingRepository) : BaseQueryHandler(mapper, logger), IRequestHandler<GetSettingRequest, GetUserBotSettingDto>
{
    private readonly ISettingRepository _settingRepository = settingRepository;

    public async Task<GetUserBotSettingDto> Handle(GetSettingRequest request, CancellationToken cancellationToken)
    {
        var settings = await _settingRepository.GetUserBotSettings(request.UserId, request.BotId);
        
        if(settings is null)
        {
            // The default is built in memory and never added to the repository, so reading
            // settings creates no record.
            settings = Setting.CreateDefault(request.BotId, request.UserId);
        }
        
        return _mapper.Map<GetUserBotSettingDto>(settings);
    }
}
