// Stand-in for the platform framework's infrastructure (SeldeLia.DevKit.Infrastructure.*): the MongoDB
// context and base repository on the real driver, AutoMapper registration, the licence validator
// (always refuses), the culture and AES encryption. Written from the module's callers.
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Driver;
using SeldeLia.DevKit.Application.Services;
using SeldeLia.DevKit.Contracts.Dtos;
using SeldeLia.DevKit.Contracts.Models;
using SeldeLia.DevKit.Core.Resources;
using SeldeLia.DevKit.Domain.Entities;
using SeldeLia.DevKit.Domain.Exceptions;
using SeldeLia.DevKit.Domain.Services;
using SeldeLia.DevKit.Domain.ValueObjects;

namespace SeldeLia.DevKit.Infrastructure.Database
{
    /// <summary>Where the module's MongoDB database is.</summary>
    public class MongoDbSettings
    {
        /// <summary>The driver's connection string.</summary>
        public string ConnectionString { get; set; } = "";
        /// <summary>The database name.</summary>
        public string DatabaseName { get; set; } = "";
    }

    /// <summary>
    /// A module's database: each IMongoCollection property is set to the collection named prefix +
    /// property name, then the module's indexes are created.
    /// </summary>
    public abstract class MongoDbContext
    {
        static MongoDbContext()
        {
            // Decimals are kept as Decimal128, so aggregations sum them exactly; aggregates and value
            // objects are made without their constructors.
            BsonSerializer.TryRegisterSerializer(new DecimalSerializer(BsonType.Decimal128));
            ConventionRegistry.Register("DevKit", new ConventionPack
            {
                new IgnoreExtraElementsConvention(true),
                new DelegateClassMapConvention("DevKitCreator", map =>
                {
                    if (!map.ClassType.IsAbstract && map.ClassType.GetConstructor(Type.EmptyTypes) is null)
                        map.SetCreator(() => RuntimeHelpers.GetUninitializedObject(map.ClassType));
                })
            }, type => type.Namespace?.StartsWith("SeldeLia.DevKit") == true);
        }

        /// <summary>Opens the database and binds the collections.</summary>
        protected MongoDbContext(MongoDbSettings settings, string collectionPrefix)
        {
            Database = new MongoClient(settings.ConnectionString).GetDatabase(settings.DatabaseName);
            foreach (var property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!property.PropertyType.IsGenericType || property.PropertyType.GetGenericTypeDefinition() != typeof(IMongoCollection<>))
                    continue;
                var getCollection = typeof(IMongoDatabase).GetMethod(nameof(IMongoDatabase.GetCollection))!
                    .MakeGenericMethod(property.PropertyType.GetGenericArguments()[0]);
                property.SetValue(this, getCollection.Invoke(Database, [collectionPrefix + property.Name, null]));
            }
            CreateIndexes();
        }

        /// <summary>The module's database.</summary>
        protected IMongoDatabase Database { get; }

        /// <summary>Creates the module's indexes.</summary>
        protected abstract void CreateIndexes();
    }

    /// <summary>Storage of an aggregate in its collection.</summary>
    public abstract class MongoDbBaseAggregateRepository<T>(IMongoCollection<T> collection) : IBaseAggregateRepository<T>
        where T : AggregateRoot
    {
        /// <inheritdoc />
        public async Task<T?> GetByIdAsync(string id) => await collection.Find(e => e.Id == id).FirstOrDefaultAsync();

        /// <inheritdoc />
        public async Task<IEnumerable<T>> GetListAsync() => await collection.Find(FilterDefinition<T>.Empty).ToListAsync();

        /// <inheritdoc />
        public async Task AddAsync(T entity)
        {
            entity.EnsureInvariants();
            await collection.InsertOneAsync(entity);
        }

        /// <inheritdoc />
        public async Task UpdateAsync(T entity)
        {
            entity.EnsureInvariants();
            await collection.ReplaceOneAsync(e => e.Id == entity.Id, entity);
        }

        /// <inheritdoc />
        public async Task ConcurrencySafeUpdateAsync(T entity, long version)
        {
            entity.EnsureInvariants();
            entity.Version = version + 1;
            var result = await collection.ReplaceOneAsync(e => e.Id == entity.Id && e.Version == version, entity);
            if (result.MatchedCount == 0)
            {
                entity.Version = version;
                throw new DomainException("Concurrency_Conflict", typeof(CoreResource));
            }
        }

        /// <inheritdoc />
        public async Task DeleteAsync(string id) => await collection.DeleteOneAsync(e => e.Id == id);
    }
}

namespace SeldeLia.DevKit.Infrastructure.Mapping
{
    /// <summary>AutoMapper registration of a module.</summary>
    public static class MappingExtensions
    {
        /// <summary>Registers the profiles and mapping actions of the assembly holding T, and the platform's maps.</summary>
        public static IServiceCollection AddMappingProfileFromAssemblyContaining<T>(this IServiceCollection services) =>
            services.AddAutoMapper(cfg => cfg.CreateMap<Timestamp, TimestampDto>(), typeof(T).Assembly);
    }
}

namespace SeldeLia.DevKit.Infrastructure.Services.LicenseValidator
{
    /// <summary>What a licence is for.</summary>
    public enum LicenseType { Module }

    /// <summary>
    /// Stand-in for the platform's licence check. There is no licence here, so it always refuses:
    /// a module behind it registers nothing.
    /// </summary>
    public static class LicenseValidatorService
    {
        /// <summary>Always false.</summary>
        public static bool ValidateLicense(IServiceCollection services, LicenseType licenseType, string name) => false;
    }
}

namespace SeldeLia.DevKit.Infrastructure.Services
{
    /// <summary>The request culture: the current UI culture, with "en-US" as the default.</summary>
    public sealed class Culture : ICulture
    {
        /// <inheritdoc />
        public string GetCurrentCultureName() =>
            CultureInfo.CurrentUICulture.Name is { Length: > 0 } name ? name : GetDefaultCultureName();

        /// <inheritdoc />
        public string GetDefaultCultureName() => "en-US";
    }

    /// <summary>AES-256-CBC with a random IV in front of the cipher text; the key comes from the application settings.</summary>
    public sealed class AesEncryptionService(ApplicationSettings settings) : IEncryptionService
    {
        private readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes(settings.EncryptionKey));

        /// <inheritdoc />
        public string EncryptText(string? plainText)
        {
            using var aes = Aes.Create();
            aes.Key = _key;
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? ""), aes.IV);
            return Convert.ToBase64String([.. aes.IV, .. cipher]);
        }

        /// <inheritdoc />
        public string DecryptText(string? cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return "";
            var bytes = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = _key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(bytes.AsSpan(16), bytes.AsSpan(0, 16)));
        }
    }
}
