/*
 * Lists the two themes, light and dark, that a setting can hold.
 */
namespace SeldeLia.DevKit.AIChatBot.Domain.Settings;

public enum ApplicationTheme
{
    Light,

    Dark
}
