/*
 * Holds one insight series: its ChatInsightType and a sequence of data points, each pairing a date
 * kept as a string with a decimal value.
 */
using System.Collections.Generic;

namespace SeldeLia.DevKit.AIChatBot.Dtos.Chats;

public class GetChatInsightByDayDto
{
    public GetChatInsightByDayDto()
    {
    }

    public ChatInsightType Type { get; set; }

    public IEnumerable<GetChatInsightByDayDataPointsDto> Data { get; set; }
}

public class GetChatInsightByDayDataPointsDto
{
    public string Date { get; set; }

    public decimal Value { get; set; }
}
