/*
 * Sets up the AI chat bot module in the dependency-injection container and, in development only,
 * seeds its data. AddAIChatBotModule first checks a module license and registers nothing at all if
 * that check fails. If the check passes, it binds the "AIChatBot" configuration section as a
 * singleton. It then registers request handlers, the scoped database context, the repositories and
 * domain helpers, the application services, the mapping profiles, the base module and the
 * validators from this assembly. UseAIChatBotModule runs against the built provider.
 */
using SeldeLia.DevKit.Contracts.Services;
using SeldeLia.DevKit.Infrastructure.Services.LicenseValidator;
using SeldeLia.DevKit.Infrastructure.Mapping;
using SeldeLia.DevKit.AIChatBot.Domain.Bots;
using SeldeLia.DevKit.AIChatBot.Domain.Chats;
using SeldeLia.DevKit.AIChatBot.Domain.Credits;
using SeldeLia.DevKit.AIChatBot.Domain.Embeddings;
using SeldeLia.DevKit.AIChatBot.Domain.Settings;
using SeldeLia.DevKit.AIChatBot.Domain.Vectors;
using SeldeLia.DevKit.AIChatBot.Infrastructure;
using SeldeLia.DevKit.AIChatBot.Infrastructure.Gemini;
using SeldeLia.DevKit.AIChatBot.Infrastructure.Repositories;
using SeldeLia.DevKit.AIChatBot.Infrastructure.SemanticKernel;
using SeldeLia.DevKit.AIChatBot.Infrastructure.Services;
using SeldeLia.DevKit.AIChatBot.Services.Bots;
using SeldeLia.DevKit.AIChatBot.Services.Chats;
using SeldeLia.DevKit.AIChatBot.Services.Credits;
using SeldeLia.DevKit.AIChatBot.Services.Embeddings;
using SeldeLia.DevKit.AIChatBot.Services.Settings;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using SeldeLia.DevKit.Application.Extensions;


namespace SeldeLia.DevKit.AIChatBot;

public static class Startup
{
    public static void AddAIChatBotModule(this IServiceCollection services, IConfiguration configuration)
    {
        // A failed license check returns without any error, so none of this module's services
        // exist, and later attempts to require them from the container will fail.
        if (!LicenseValidatorService.ValidateLicense(services, LicenseType.Module, "AIChatBot"))
        {
            return;
        }
        
        // Configure settings from appsettings.json
        services.AddAIChatBotSettings(configuration);

        // Handlers
        services.RegisterHandlers(typeof(Startup));
        
        // Database
        services.AddMongoDbContext();
        
        // Domain
        services.AddDomainServices();
        
        // Services
        services.AddServices();
        
        // AutoMapper
        services.AddMappingProfileFromAssemblyContaining<MappingProfile>();
        
        // Modules
        services.RegisterBaseModule(typeof(Startup).Assembly);
        
        // Validators
        services.AddValidatorsFromAssembly(typeof(Startup).Assembly, ServiceLifetime.Scoped);
    }
    
    public static void UseAIChatBotModule(this IServiceProvider serviceProvider, bool isDevelopmentEnvironment)
    {
        // Seeding happens only when the caller reports a development environment; other
        // environments get no seed data.
        if (isDevelopmentEnvironment)
        {
            AIChatBotDbSeeder.SeedAIChatBotData(serviceProvider);
        }
    }

    private static void AddMongoDbContext(this IServiceCollection services)
    {
        // Scoped, so each scope (each request in ASP.NET Core) gets its own context, shared by the
        // repositories resolved in that scope.
        services.AddScoped<AIChatBotDbContext>();
    }
    
    public static void AddDomainServices(this IServiceCollection services)
    {
        services.AddScoped<IBotRepository, BotRepository>();
        services.AddScoped<IChatRepository, ChatRepository>();
        services.AddScoped<ISettingRepository, SettingRepository>();
        services.AddScoped<IEmbeddingRepository, EmbeddingRepository>();
        services.AddScoped<ICreditRepository, CreditRepository>();

        services.AddScoped<ITokenCalculator, TokenCalculator>();
        services.AddScoped<ICreditCalculator, CreditCalculator>();

        services.AddScoped<IBotAccessorService, BotAccessorService>();
        services.AddScoped<IChunkRepository, ChunkRepository>();

        services.AddScoped<IEmbeddingGenerator, EmbeddingGenerator>();
        services.AddScoped<ITextChunker, TextChunker>();
    }

    public static void AddServices(this IServiceCollection services)
    {
        services.AddScoped<IBotService, BotService>();
        services.AddScoped<IChatService, ChatService>();
        // ChatService is registered separately under two interfaces. Within one scope, each
        // registration keeps its own instance, so state does not carry across the two interfaces.
        // CreditService below works the same way.
        services.AddScoped<IInternalChatService, ChatService>();
        services.AddScoped<ICreditService, CreditService>();
        services.AddScoped<IInternalCreditService, CreditService>();
        // These two are registered as concrete classes, so they must be resolved by class rather
        // than by interface.
        services.AddScoped<SemanticKernelFactory>();
        services.AddScoped<ISettingService, SettingService>();
        services.AddScoped<IEmbeddingService, EmbeddingService>();
        services.AddScoped<IGeminiService, GeminiService>();
        services.AddScoped<EmbedDocumentJob>();
    }


    private static void AddAIChatBotSettings(this IServiceCollection services, IConfiguration configuration)
    {
        // Get returns null when the section is absent or empty. Startup then fails at once instead
        // of running without configuration.
        var settings = configuration.GetSection("AIChatBot").Get<AIChatBotSettings>();
        if (settings == null)
        {
            throw new Exception(
                "The 'AIChatBot' settings section is missing or incorrectly configured in 'appsettings.json'. " +
                "Please ensure it is defined and contains the required configuration.");
        }
        
        
        // The bound object is registered as one instance shared by all consumers. It reflects the
        // configuration as read at registration.
        services.AddSingleton(settings);
    }
}
