/*
 * AutoMapper after-map step that replaces a prompt DTO's title, content and token count with the
 * variant the prompt returns for the current culture.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.Domain.Services;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure
{
    public class PromptLocalizationMappingAction : IMappingAction<Prompt, GetPromptDto>
    {
        private readonly ICulture _culture;

        public PromptLocalizationMappingAction(ICulture culture)
        {
            _culture = culture;
        }

        public void Process(Prompt source, GetPromptDto destination, ResolutionContext context)
        {
            // Tokens come from the same variant, so the count matches the localized text and not
            // the default.
            var localizedPrompt = source.GetLocalizedPrompt(_culture);
            destination.Title = localizedPrompt.Title;
            destination.Content = localizedPrompt.Content;
            destination.Tokens = localizedPrompt.Tokens;
        }
    }
}
