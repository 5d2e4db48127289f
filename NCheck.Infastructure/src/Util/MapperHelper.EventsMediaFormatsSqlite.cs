/*
 * Builds the AutoMapper configuration that turns SQLite event rows into core events and copies
 * media formats in both directions, replacing nullable columns with fixed fallback values. The
 * configuration is validated before it is returned. Two value resolvers are also defined for
 * events: one turns the stored type name into an enum value, and the other rebuilds a passenger
 * result from stored JSON only when its stored checksum matches a freshly computed one.
 */
using System;
using System.Data.Entity;
using System.Linq.Expressions;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Util;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using EventType = NCheck.Core.Model.EventType;
using MediaFormat = NCheck.Core.Model.MediaFormat;
using System.Security.Cryptography;
using System.Text;
using Neurotec.Images;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        public static IConfigurationProvider CrateCoreMapper()
        {
            var configuration = new MapperConfiguration(cfg =>
            {
                // With this setting a null source collection maps to null instead of an empty
                // collection.
                cfg.AllowNullCollections = true;

                cfg.CreateMap<Infastructure.Repositories.Ef.SQLite.Event, Core.Model.Event>()
                    .ForMember(opt => opt.Start, poco => poco.MapFrom(item => item.Start))
                    .ForMember(opt => opt.End, poco => poco.MapFrom(item => item.End ?? DateTime.MinValue))
                    .ForMember(opt => opt.Occurrence, poco => poco.MapFrom(item => item.Occurrence == null ? -1 : (int)item.Occurrence))
                    .ForMember(opt => opt.IsSelected, poco => poco.ResolveUsing<IsSelectedResolver>())
                    .ForMember(opt => opt.CreatedDate, poco => poco.MapFrom(item => item.CreatedDate))
                    .ForMember(opt => opt.ModifiedDate, poco => poco.MapFrom(item => item.ModifiedDate ?? DateTime.MinValue))
                    .ForMember(opt => opt.SystemId, poco => poco.MapFrom(item => item.SystemId))
                    .ForMember(opt => opt.StringField1, poco => poco.MapFrom(item => item.StringField1))
                    .ForMember(opt => opt.StringField2, poco => poco.MapFrom(item => item.StringField2))
                    .ForMember(opt => opt.StringField3, poco => poco.MapFrom(item => item.StringField3))
                    .ForMember(opt => opt.StringField4, poco => poco.MapFrom(item => item.StringField4))
                    .ForMember(opt => opt.StringField5, poco => poco.MapFrom(item => item.StringField5))
                    .ForMember(opt => opt.LongField1, poco => poco.MapFrom(item => item.LongField1 ?? -1))
                    .ForMember(opt => opt.LongField2, poco => poco.MapFrom(item => item.LongField2 ?? -1))
                    .ForMember(opt => opt.LongField3, poco => poco.MapFrom(item => item.LongField3 ?? -1))
                    .ForMember(opt => opt.LongField4, poco => poco.MapFrom(item => item.LongField4 ?? -1))
                    .ForMember(opt => opt.LongField5, poco => poco.MapFrom(item => item.LongField5 ?? -1));

                cfg.CreateMap<MediaFormat, Infastructure.Repositories.Ef.SQLite.MediaFormat>()
                    .ForMember(opt => opt.Content, poco => poco.Ignore())
                    .ForMember(opt => opt.MediaFormatId, poco => poco.MapFrom(item => item.MediaFormatId))
                    .ForMember(opt => opt.PeripheralId, poco => poco.MapFrom(item => item.PeripheralId))
                    .ForMember(opt => opt.MediaFormatIndex, poco => poco.MapFrom(item => item.MediaFormatIndex))
                    .ForMember(opt => opt.Description, poco => poco.MapFrom(item => item.Description));

                // Only MediaFormatId is named here; the other members are matched by AutoMapper's
                // name convention.
                cfg.CreateMap<Infastructure.Repositories.Ef.SQLite.MediaFormat, MediaFormat>()
                    .ForMember(opt => opt.Content, poco => poco.Ignore())
                    .ForMember(opt => opt.MediaFormatId, poco => poco.MapFrom(item => item.MediaFormatId));
            });

            // This throws if any destination member is neither mapped nor ignored, so a new
            // property must be added to these maps.
            configuration.AssertConfigurationIsValid();
            return configuration;
        }
    }
    public class ConvertTypeItemResolver : IValueResolver<Infastructure.Repositories.Ef.SQLite.Event, Core.Model.Event, EventType>
    {
        public EventType Resolve(Infastructure.Repositories.Ef.SQLite.Event source, Core.Model.Event destination, EventType member, ResolutionContext context)
        {
            // Enum.Parse is case-sensitive by default and throws on null or unknown names rather
            // than returning a default.
            return (EventType)Enum.Parse(typeof(EventType), source.Type);
        }
    }

    public class PassengerResultResolver : IValueResolver<Infastructure.Repositories.Ef.SQLite.Event, Core.Model.Event, PassengerResult>
    {
        public PassengerResult Resolve(Infastructure.Repositories.Ef.SQLite.Event source, Core.Model.Event destination, PassengerResult member, ResolutionContext context)
        {
            if (source.PassengerResult == null)
                return null;

            PassengerResult passengerResult;

            // The hash is computed over the bytes of the default encoding, so the stored checksum
            // must have been produced from the same encoding.
            var passengerResultAsByte = System.Text.Encoding.Default.GetBytes(source.PassengerResult);
            var checksumAsString = MainController.Instance.EncryptionHash.BytesToHexString(MainController.Instance.EncryptionHash.Hash(passengerResultAsByte));
            // string.Equals compares ordinally, so any difference, including hex letter case,
            // rejects the row as null.
            if (!string.Equals(source.PassengerResultCheckSum, checksumAsString))
                return null;

            try
            {
                passengerResult =
                       System.Text.Encoding.Default.GetString(passengerResultAsByte)
                          .FromJson<PassengerResult>();
            }
            catch
            {
                // Any deserialization failure yields null, the same result as a missing or
                // mismatched payload.
                return null;
            }

            return passengerResult;
        }
    }
}
