/*
 * Produces three daily series over the requested range: new chats, new messages and credit usage.
 * It first builds the list of calendar days, then fetches three per-day aggregates from the
 * repositories with the same user, bot and range filters. Any day missing from an aggregate is
 * filled with zero, so all three series have the same length and day order.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Extensions;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Chats.GetChatInsightByDay;

internal class GetChatInsightByDayUseCase(IChatRepository chatRepository,
    ICreditRepository creditRepository,
    IMapper mapper,
    ILogger<GetChatInsightByDayUseCase> logger) : BaseQueryHandler(mapper, logger),
    IRequestHandler<GetChatInsightByDayRequest, IEnumerable<GetChatInsightByDayDto>>
{
    private readonly IChatRepository _chatRepository = chatRepository;
    private readonly ICreditRepository _creditRepository = creditRepository;

    public async Task<IEnumerable<GetChatInsightByDayDto>> Handle(GetChatInsightByDayRequest request, CancellationToken cancellationToken)
    {
        // The day count is the whole days in the span plus one. For example, 1st 00:00 to 3rd
        // 00:00 spans 2 days and gives the 1st, 2nd and 3rd. If To is exactly one day before From,
        // the count is 0 and the series are empty; if it is further before, Enumerable.Range
        // throws ArgumentOutOfRangeException. Each entry is truncated to midnight, so a lookup
        // matches only aggregate keys at midnight.
        var allDates = Enumerable.Range(0, (request.ToDateTime - request.FromDateTime).Days + 1)
            .Select(offset => request.FromDateTime.AddDays(offset).Date) 
            .ToList();

        // The three aggregates are awaited one after another, not in parallel.
        var chatsCountByDay = await _chatRepository.GetChatsCountByDay(request.UserId, request.BotId, request.FromDateTime, request.ToDateTime);
        var messagesCountByDay = await _chatRepository.GetMessagesCountByDay(request.UserId, request.BotId, request.FromDateTime, request.ToDateTime);
        var creditUsageSumByDay = await _creditRepository.GetCreditUsageSumByDay(request.UserId, request.BotId, request.FromDateTime, request.ToDateTime);


        return
        [
            new GetChatInsightByDayDto
            {
                // Days with no entry get 0. The chat and message counts are read as long values
                // and credit usage as a decimal.
                Type = ChatInsightType.NewChat,
                Data = [.. allDates.Select(date => new GetChatInsightByDayDataPointsDto
                {
                    Date = date.ToShortDateString(request.FromDateTime, request.ToDateTime),
                    Value = chatsCountByDay.TryGetValue(date, out long value) ? value : 0
                })]
            },
            
            new GetChatInsightByDayDto
            {
                Type = ChatInsightType.NewMessage,
                Data = [.. allDates.Select(date => new GetChatInsightByDayDataPointsDto
                {
                    Date = date.ToShortDateString(request.FromDateTime, request.ToDateTime),
                    Value = messagesCountByDay.TryGetValue(date, out long value) ? value : 0
                })]
            },

            new GetChatInsightByDayDto
            {
                Type = ChatInsightType.CreditUsage,
                Data = [.. allDates.Select(date => new GetChatInsightByDayDataPointsDto
                {
                    Date = date.ToShortDateString(request.FromDateTime, request.ToDateTime),
                    Value = creditUsageSumByDay.TryGetValue(date, out decimal value) ? value : 0
                })]
            }
        ];
    }
}
