/*
 * Command that names the chat whose metadata should change and supplies the new key/value map; the
 * Display attributes take localized field names from AIChatBotResource.
 */
using System.ComponentModel.DataAnnotations;
using SeldeLia.DevKit.Application.Commands;
using SeldeLia.DevKit.AIChatBot.Resources;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.UpdateChatMetadata;

internal class UpdateChatMetadataRequest(string chatId, Dictionary<string, string>? metadata = null) : BaseCommand
{
    [Display(Name = nameof(ChatId), ResourceType = typeof(AIChatBotResource))]
    public string ChatId { get; } = chatId;

    /// <summary>
    /// May be null; the handler passes it to the chat unchanged.
    /// </summary>
    [Display(Name = nameof(Metadata), ResourceType = typeof(AIChatBotResource))]
    public Dictionary<string, string>? Metadata { get; } = metadata;
}
