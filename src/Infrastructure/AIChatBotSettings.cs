/*
 * Configuration objects for the chatbot, holding the Qdrant vector database connection: host,
 * port, HTTPS flag and API key.
 */
namespace SeldeLia.DevKit.AIChatBot.Infrastructure
{
    public class AIChatBotSettings
    {
        public AIChatBotSettings() { }
        public QdrantDbSettings QdrantDB { get; set; }
    }

    public class QdrantDbSettings
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public bool Https { get; set; }
        public string ApiKey { get; set; }
    }
}
