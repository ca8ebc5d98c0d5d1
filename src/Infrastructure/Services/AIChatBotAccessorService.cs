/*
 * Answers bot queries behind IAIChatBotAccessorService by delegating to the bot repository. The
 * display-name lookup returns null when no bot has the given id. The plan-category list is mapped
 * to contract DTOs with AutoMapper, so the mapping profile decides which fields are carried over.
 * The existence check passes straight through to the repository.
 */
using AutoMapper;

using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Contracts.Services;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services;

internal class AIChatBotAccessorService : IAIChatBotAccessorService
{
    private readonly IBotRepository _botRepository;
    private readonly IMapper _mapper;

    public AIChatBotAccessorService(
        IBotRepository botRepository,
        IMapper mapper
       )
    {        
        _botRepository = botRepository;
        _mapper = mapper;
    }

    public async Task<string> GetBotDisplayNameById(string botId)
    {
        var bot = await _botRepository.GetByIdAsync(botId);

        return bot?.DisplayName;
    }

    public async Task<IEnumerable<GetBotContractDto>> GetBotsByPlanCategoryName(string planCategoryName)
    {
        var bots = await _botRepository.GetBotsByPlanCategoryName(planCategoryName);

        return _mapper.Map<IEnumerable<GetBotContractDto>>(bots);
    }

    public async Task<bool> AnyBotByPlanCategoryName(string planCategoryName)
    {
        return await _botRepository.AnyBotByPlanCategoryName(planCategoryName);
    }
}
