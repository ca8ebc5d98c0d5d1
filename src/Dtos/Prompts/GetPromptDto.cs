/*
 * Read model of one prompt with its content, type, title, system name, order, status and a token
 * count, plus the GetEntityDto fields.
 */
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Core.Attributes;


namespace SeldeLia.DevKit.AIChatBot.Dtos.Prompts;

public class GetPromptDto : GetEntityDto
{
    [DoNotLog]
    public string Content { get; set; }

    public PromptType Type { get; set; }

    public string Title { get; set; }

    public string SystemName { get; set; }

    public int Order { get; set; }

    public PromptStatus Status { get; set; }

    public int Tokens { get; set; }
}
