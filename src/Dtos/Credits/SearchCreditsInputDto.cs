/*
 * Search input for credits. TransactionType is nullable, so it may be left unset.
 */
using SeldeLia.DevKit.Contracts.Dtos;


namespace SeldeLia.DevKit.AIChatBot.Dtos.Credits;

public class SearchCreditsInputDto : SearchInputDto
{
    public CreditTransactionType? TransactionType { get; set; }
}
