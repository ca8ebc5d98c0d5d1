/*
 * Exposes reads and writes for bots, each wrapped in a Result. Bots can be looked up by id, by
 * system name, or as the widget bot, and can be viewed per user. The service also creates bots,
 * updates their primary info and access control, and manages their prompts.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Bots;

public interface IBotService
{
    Task<Result<GetBotDto>> GetWidgetBot();

    Task<Result<GetBotDto>> GetBotBySystemName(string systemName);

    Task<Result<GetBotBasicInfoDto>> GetBotBasicInfoBySystemName(string systemName);

    Task<Result<GetBotDto>> GetBot(string id);

    Task<Result<GetUserBotDto>> GetUserBot(string botId, string userId);

    Task<Result<IEnumerable<GetBotDto>>> GetBots();

    Task<Result<IEnumerable<GetUserBotDto>>> GetUserBots(string userId);

    Task<Result<CommandResult>> CreateBot(CreateBotDto input);

    Task<Result<CommandResult>> UpdatePrimaryInfo(string id, UpdateBotPrimaryInfoDto input);

    Task<Result<CommandResult>> UpdateAccessControl(string id, UpdateBotAccessControlDto input);

    Task<Result<CommandResult>> CreatePrompt(CreatePromptDto input);

    /// <summary>
    /// Unlike RemovePrompt, this takes the bot and the prompt from the DTO rather than as separate
    /// arguments.
    /// </summary>
    Task<Result<CommandResult>> UpdatePrompt(UpdatePromptDto input);

    Task<Result<CommandResult>> RemovePrompt(string botId, string promptId);
}
