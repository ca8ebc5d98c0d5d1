/*
 * Declares the MongoDB context for the chatbot, with typed collections for bots, chats, credits,
 * per-user bot settings and embeddings, and the index definitions for them. The constructor passes
 * the shared Mongo settings and a fixed "CB_" string to the base context. CreateIndexes builds one
 * ascending single-field index per lookup key. The only unique index is on the bot system name,
 * and this code creates no index on the embeddings collection.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.Infrastructure.Database;
using MongoDB.Driver;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure
{
    internal class AIChatBotDbContext : MongoDbContext
    {
        public AIChatBotDbContext(MongoDbSettings mongoDbSettings) : base(mongoDbSettings, "CB_") { }

        public IMongoCollection<Bot> Bots { get; private set; }
        public IMongoCollection<Chat> Chats { get; private set; }
        public IMongoCollection<Credit> Credits { get; private set; }
        public IMongoCollection<Setting> UserBotSettings { get; private set; }
        public IMongoCollection<Embedding> Embeddings { get; private set; }

        protected override void CreateIndexes()
        {
            //// Create Index on Bot
            var botIndexBuilder = Bots.Indexes;
            // Unique, so MongoDB rejects inserting a bot, or updating one, to a system name that
            // is already taken; duplicates that already exist would make this index creation fail.
            var botIndexModel = new CreateIndexModel<Bot>(Builders<Bot>.IndexKeys.Ascending(x => x.SystemName), new CreateIndexOptions { Name = nameof(Bot.SystemName), Unique = true });
            // Each index has an explicit name. MongoDB treats re-creating an identical index as a
            // no-op but fails when a name is reused with different keys or options, so changing a
            // definition here requires dropping the old index first.
            botIndexBuilder.CreateOne(botIndexModel);

            //// Create Index on Chat
            var chatIndexBuilder = Chats.Indexes;
            var chatIndexModel_botId = new CreateIndexModel<Chat>(Builders<Chat>.IndexKeys.Ascending(x => x.BotId), new CreateIndexOptions { Name = nameof(Chat.BotId), Unique = false });
            chatIndexBuilder.CreateOne(chatIndexModel_botId);
            var chatIndexModel_userId = new CreateIndexModel<Chat>(Builders<Chat>.IndexKeys.Ascending(x => x.UserId), new CreateIndexOptions { Name = nameof(Chat.UserId), Unique = false });
            chatIndexBuilder.CreateOne(chatIndexModel_userId);

            // Create Index on Credit
            var creditIndexBuilder = Credits.Indexes;
            // Indexes the nested Purchase.PlanId field; the literal name "PlanId" leaves out the
            // Purchase prefix, and the SubscriptionId index below does the same.
            var creditIndexModel_planId = new CreateIndexModel<Credit>(Builders<Credit>.IndexKeys.Ascending(x => x.Purchase.PlanId), new CreateIndexOptions { Name = "PlanId", Unique = false });
            creditIndexBuilder.CreateOne(creditIndexModel_planId);
            var creditIndexModel_userId = new CreateIndexModel<Credit>(Builders<Credit>.IndexKeys.Ascending(x => x.UserId), new CreateIndexOptions { Name = nameof(Credit.UserId), Unique = false });
            creditIndexBuilder.CreateOne(creditIndexModel_userId);
            var creditIndexModel_subscriptionId = new CreateIndexModel<Credit>(Builders<Credit>.IndexKeys.Ascending(x => x.Purchase.SubscriptionId), new CreateIndexOptions { Name = "SubscriptionId", Unique = false });
            creditIndexBuilder.CreateOne(creditIndexModel_subscriptionId);

            //// Create Index on Setting
            var settingIndexBuilder = UserBotSettings.Indexes;
            var settingIndexModel_userId = new CreateIndexModel<Setting>(Builders<Setting>.IndexKeys.Ascending(x => x.UserId), new CreateIndexOptions { Name = nameof(Setting.UserId), Unique = false });
            settingIndexBuilder.CreateOne(settingIndexModel_userId);
            var settingIndexModel_botId = new CreateIndexModel<Setting>(Builders<Setting>.IndexKeys.Ascending(x => x.BotId), new CreateIndexOptions { Name = nameof(Setting.BotId), Unique = false });
            settingIndexBuilder.CreateOne(settingIndexModel_botId);
        }
    }
}
