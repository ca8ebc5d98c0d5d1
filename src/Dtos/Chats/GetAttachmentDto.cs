/*
 * Describes an attached file by name, URL and FileType.
 */
using SeldeLia.DevKit.Contracts.Models;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;
public class GetAttachmentDto
{
    public string FileName { get; set; }
    public string FileUrl { get; set; }
    public FileType FileType { get; set; }
}
