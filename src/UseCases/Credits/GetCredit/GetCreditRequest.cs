/*
 * Query for one credit record by its id, answered as a GetCreditDto; Id has a public setter.
 */
using SeldeLia.DevKit.Application.Queries;
using SeldeLia.DevKit.Core.Helpers;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;

namespace SeldeLia.DevKit.AIChatBot.UseCases.Credits.GetCredit;

internal class GetCreditRequest(string id, QueryOptions? options = null) : BaseQuery<GetCreditDto>(options)
{
    public string Id { get; set; } = id;
}
