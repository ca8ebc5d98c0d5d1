/*
 * Defines the single call SendMessageToBot uses to get a streamed model reply. History and
 * snippets default to null, and AIChatProviderFactory treats null for either as none, so callers
 * may leave them out.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;

using Microsoft.SemanticKernel;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.Services;

public interface IAIChatProviderFactory
{
    Task<IAsyncEnumerable<StreamingChatMessageContent>> GetStreamingChatMessageContentsAsync(LLMParameters parameters, IEnumerable<Prompt> prompts, string userMessage, IEnumerable<Message> messagesHistory = null, IEnumerable<string> embeddingMessages = null, CancellationToken cancellationToken = default);
}
