/*
 * AutoMapper after-map step for attachments that turns a stored file path into a full URL using
 * the localized static base from application settings.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.Contracts.Models;
using SeldeLia.DevKit.Core.Extensions;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure
{
    public class AttachmentMappingAction : IMappingAction<Attachment, GetAttachmentDto>
    {
        private readonly ApplicationSettings _applicationSettings;

        public AttachmentMappingAction(ApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        public void Process(Attachment source, GetAttachmentDto destination, ResolutionContext context)
        {
            // Blank paths keep the value that was mapped. The prefix is joined by plain
            // concatenation, so any separator must come from one of the two parts.
            if (!source.FileUrl.IsNullOrEmptyOrWhiteSpace())
                destination.FileUrl = _applicationSettings.Localized.StaticUrl + source.FileUrl;
        }
    }
}
