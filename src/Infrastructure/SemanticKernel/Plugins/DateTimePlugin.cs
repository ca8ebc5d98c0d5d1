/*
 * Exposes the local current time and date as kernel functions, formatted with the current
 * culture's long time ("T") and long date ("D") patterns.
 */
using Microsoft.SemanticKernel;
using System.ComponentModel;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel.Plugins;

public class DateTimePlugin
{
    [KernelFunction("get_time")]
    [Description("Get the current system time.")]
    public string GetTime()
    {
        return DateTime.Now.ToString("T");
    }

    [KernelFunction("get_date")]
    [Description("Get today's date")]
    public string GetDate()
    {
        return DateTime.Now.ToString("D");
    }
}
