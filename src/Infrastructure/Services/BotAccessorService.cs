/*
 * Looks up a bot by id through the bot repository and returns its display name, or null when no
 * bot is found.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Contracts.Services;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services
{
    internal class BotAccessorService : IBotAccessorService
    {
        private readonly IBotRepository _botRepository;

        public BotAccessorService(IBotRepository botRepository)
        {
            _botRepository = botRepository;
        }

        public async Task<string> GetBotDisplayNameById(string botId)
        {
            var bot = await _botRepository.GetByIdAsync(botId);

            return bot?.DisplayName;
        }
    }
}
