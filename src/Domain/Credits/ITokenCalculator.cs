/*
 * Declares one operation that maps a content string to an integer token count.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Credits;

public interface ITokenCalculator
{
    int CalculateTokens(string content);
}
