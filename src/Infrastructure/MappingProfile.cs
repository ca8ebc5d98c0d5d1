/*
 * AutoMapper profile that declares how each chatbot domain type maps to its DTO. Most maps rely on
 * matching member names. The exceptions are a computed message count for chats, local-time
 * conversion of a purchase's expiry, and after-map actions that localize prompts and expand
 * attachment file URLs.
 */
using AutoMapper;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Dtos.Bots;
using SeldeLia.DevKit.AIChatBot.Dtos.Chats;
using SeldeLia.DevKit.AIChatBot.Dtos.Credits;
using SeldeLia.DevKit.AIChatBot.Dtos.Embeddings;
using SeldeLia.DevKit.AIChatBot.Dtos.Prompts;
using SeldeLia.DevKit.AIChatBot.Dtos.Settings;
using SeldeLia.DevKit.Contracts.Dtos;

namespace SeldeLia.DevKit.AIChatBot.Infrastructure
{
    internal class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<Bot, GetBotDto>();

            CreateMap<Bot, GetBotBasicInfoDto>();

            CreateMap<Bot, GetBotContractDto>();

            CreateMap<Prompt, GetPromptDto>()
                .AfterMap<PromptLocalizationMappingAction>();

            CreateMap<AccessControl, GetAccessControlDto>();

            CreateMap<LLMParameters, GetLLMParametersDto>();

            CreateMap<Chat, GetChatDto>()
                .ForMember(dest => dest.MessagesCount, opt => opt.MapFrom(src => src.Messages.Count()));

            CreateMap<Setting, GetUserBotSettingDto>();

            CreateMap<Embedding, GetEmbeddingDto>();

            CreateMap<Document, GetDocumentDto>();

            CreateMap<EmbeddingContext, GetEmbeddingContextDto>();

            CreateMap<Attachment, GetAttachmentDto>()
                .AfterMap<AttachmentMappingAction>();

            CreateMap<Message, GetMessageDto>();

            CreateMap<Credit, GetCreditDto>();

            CreateMap<CreditUsage, GetCreditUsageDto>();

            CreateMap<Tokenization, GetTokenizationDto>();

            CreateMap<CreditPurchase, GetCreditPurchaseDto>()
                .ForMember(dest => dest.ExpireDateTime, opt => opt.MapFrom(src => src.ExpireDateTime.ToLocalTime()));
        }
    }
}
