/*
 * Application-layer entry point for bots. Each method wraps its arguments in one request object,
 * hands it to the dispatcher inherited from ApplicationService and returns the handler's Result
 * unchanged. Reads go through SendQuery and changes through SendCommand. No method adds checks,
 * mapping or state of its own, so validation and errors come from the handlers. The CreateBot,
 * UpdatePrimaryInfo and UpdatePrompt handlers put the bot's id in their command result.
 */
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.CreateBot;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.CreatePrompt;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBot;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBotBasicInfoBySystemName;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBotBySystemName;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetBots;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBotBySubscriptionId;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetUserBots;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.GetWidgetBot;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.RemovePrompt;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdateBotAccessControl;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdateBotPrimaryInfo;
using SeldeLia.DevKit.AIChatBot.UseCases.Bots.UpdatePrompt;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Core.Helpers;

namespace SeldeLia.DevKit.AIChatBot.Services.Bots;

internal class BotService : ApplicationService, IBotService
{
    public BotService(IRequestDispatcher requestDispatcher)
        : base(requestDispatcher) { }

    /// <summary>
    /// Its handler fails with WidgetBotNotFound when no bot is assigned to the widget.
    /// </summary>
    public async Task<Result<GetBotDto>> GetWidgetBot()
    {
        return await _requestDispatcher.SendQuery(new GetWidgetBotRequest());
    }

    /// <summary>
    /// The handler resolves the name to an id and then answers as GetBot does, so the DTO has the
    /// same shape as GetBot's.
    /// </summary>
    public async Task<Result<GetBotDto>> GetBotBySystemName(string systemName)
    {
        return await _requestDispatcher.SendQuery(new GetBotBySystemNameRequest(systemName));
    }

    public async Task<Result<GetBotBasicInfoDto>> GetBotBasicInfoBySystemName(string systemName)
    {
        return await _requestDispatcher.SendQuery(new GetBotBasicInfoBySystemNameRequest(systemName));
    }

    public async Task<Result<GetBotDto>> GetBot(string id)
    {
        return await _requestDispatcher.SendQuery(new GetBotRequest(id));
    }

    /// <summary>
    /// The Credits value in the result is the user's whole balance, the same for every bot.
    /// </summary>
    public async Task<Result<GetUserBotDto>> GetUserBot(string botId, string userId)
    {
        return await _requestDispatcher.SendQuery(new GetUserBotRequest(botId, userId));
    }

    public async Task<Result<IEnumerable<GetBotDto>>> GetBots()
    {
        return await _requestDispatcher.SendQuery(new GetBotsRequest());
    }

    /// <summary>
    /// Its handler runs one user-bot query per bot in the repository, one after another.
    /// </summary>
    public async Task<Result<IEnumerable<GetUserBotDto>>> GetUserBots(string userId)
    {
        return await _requestDispatcher.SendQuery(new GetUserBotsRequest(userId));
    }

    public async Task<Result<CommandResult>> CreateBot(CreateBotDto input)
    {
        // The null-forgiving operator only quiets the compiler; it does not check these values at
        // run time.
        return await _requestDispatcher.SendCommand(new CreateBotRequest(input.DisplayName!, input.SystemName!, input.ApiKey!, input.ModelName, input.Provider, input.BotType));
    }

    public async Task<Result<CommandResult>> UpdatePrimaryInfo(string id, UpdateBotPrimaryInfoDto input)
    {
        // The handler saves only if the bot's version is unchanged since it read the bot, so a
        // concurrent edit makes this update fail.
        return await _requestDispatcher.SendCommand(new UpdateBotPrimaryInfoRequest(id, input.DisplayName, input.SystemName, input.InputTokensPerCredit, input.OutputTokensPerCredit, input.ApiKey!, input.ModelName, input.Provider, input.MaxOutputTokens, input.Temperature, input.TopP, input.PresencePenalty, input.FrequencyPenalty, input.Endpoint!, input.EmbeddingId!, input.TopK, input.BotType, input.CreditsPerRequest));
    }

    public async Task<Result<CommandResult>> UpdateAccessControl(string id, UpdateBotAccessControlDto input)
    {
        return await _requestDispatcher.SendCommand(new UpdateBotAccessControlRequest(id, input.RequiresAuthentication, input.RequiresCredit, input.FreeCredits, input.MaxInputTokens, input.MaxRequestsPerDay, input.MaxRequestsPerHour, input.MaxRequestsPerMinute, input.Status, input.DebugeMode, input.AssignedToWidget));
    }

    public async Task<Result<CommandResult>> CreatePrompt(CreatePromptDto input)
    {
        return await _requestDispatcher.SendCommand(new CreatePromptRequest(input.BotId, input.Content, input.Type, input.Title, input.SystemName, input.Order, input.Status));
    }

    public async Task<Result<CommandResult>> UpdatePrompt(UpdatePromptDto input)
    {
        // The handler recounts the new content's tokens and applies the change in the current
        // culture.
        return await _requestDispatcher.SendCommand(new UpdatePromptRequest(input.BotId, input.PromptId, input.Content, input.Type, input.Title, input.SystemName, input.Order, input.Status));
    }

    public async Task<Result<CommandResult>> RemovePrompt(string botId, string promptId)
    {
        return await _requestDispatcher.SendCommand(new RemovePromptRequest(botId, promptId));
    }
}
