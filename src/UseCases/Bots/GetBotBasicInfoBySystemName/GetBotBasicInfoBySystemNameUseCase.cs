/*
 * Looks up a bot by its system name and maps it to a basic-info DTO. The request type and its
 * handler are defined together in this file.
 */
using MediatR;
using AutoMapper;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Exceptions;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using Microsoft.Extensions.Logging;
using SeldeLia.DevKit.Application.Queries;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBotBasicInfoBySystemName;

internal class GetBotBasicInfoBySystemNameRequest : BaseQuery<GetBotBasicInfoDto>
{
    /// <summary>
    /// Options default to null and are handed to BaseQuery unchanged.
    /// </summary>
    public GetBotBasicInfoBySystemNameRequest(string systemName, QueryOptions? options = null) : base(options)
    {
        SystemName = systemName;
    }

    public string SystemName { get; set; }
}

internal class GetBotBasicInfoBySystemNameUseCase : BaseQueryHandler,
    IRequestHandler<GetBotBasicInfoBySystemNameRequest, GetBotBasicInfoDto>
{
    private readonly IBotRepository _botRepository;

    public GetBotBasicInfoBySystemNameUseCase(IMapper mapper, IBotRepository botRepository, ILogger<GetBotBasicInfoBySystemNameUseCase> logger) : base(mapper, logger)
    {
        _botRepository = botRepository;
    }

    public async Task<GetBotBasicInfoDto> Handle(GetBotBasicInfoBySystemNameRequest request, CancellationToken cancellationToken)
    {
        var bot = await _botRepository.GetBySystemName(request.SystemName);

        // The not-found exception receives the system name rather than an id, so callers see the
        // name they searched for.
        if (bot is null)
            throw AIChatBotExceptions.BotNotFound(request.SystemName);

        return _mapper.Map<GetBotBasicInfoDto>(bot);
    }
}
