/*
 * Registers AutoMapper maps between the SQL Server entity classes and the core model types for
 * identification records, geolocations and geolocation history. Each method adds its maps to the
 * configuration it is given and returns nothing. A caller therefore has to run them while that
 * configuration is being set up, before a mapper is asked to map these type pairs. Identification
 * records are mapped only from entity to model, while geolocations and history are mapped both
 * ways with renamed members paired explicitly.
 */
using System.Collections.Concurrent;
using AutoMapper;

using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Core.Util;
using NCheck.Core.Model;

using AutoMapper.Configuration;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
       

        /// <summary>
        /// Only the entity-to-model direction is registered here, so this method adds no map from
        /// IdentificationRecord back to IdentificationRecordSqlServer.
        /// </summary>
        public static void CreateIdentificationRecordSqlServerMap(IConfiguration cfg)
        {
            // The stored IdentificationType is cast to the IdentificationType enum. A stored
            // number with no matching enum member still casts without error and yields an unnamed
            // enum value.
            cfg.CreateMap<IdentificationRecordSqlServer, IdentificationRecord>()
                .ForMember(opt => opt.IdentificationType, m => m.MapFrom(s => (IdentificationType)s.IdentificationType))
                .ForMember(opt => opt.IdentificationValue, m => m.MapFrom(s => s.IdentificationValue))
                .ForMember(opt => opt.Image, m => m.MapFrom(s => s.Image));
        }


        /// <summary>
        /// Registers both directions, so entities read from the database and models written back go
        /// through the same member pairings.
        /// </summary>
        public static void CreateGeoLocationSqlServerMap(IConfiguration cfg)
        {
            // From model to entity, RestrictedRadius feeds Radius and AllowBypass feeds
            // AllowByPass. Because these names differ, matching by name would not pair them
            // without the explicit MapFrom. Updater is ignored, so this map never sets it.
            cfg.CreateMap<NCheck.Core.Model.GeoLocation, GeoLocationSqlServer>()
             .ForMember(opt => opt.LocationId, m => m.MapFrom(s => s.LocationId))
             .ForMember(opt => opt.Address, m => m.MapFrom(s => s.Address))
             .ForMember(opt => opt.Lat, m => m.MapFrom(s => s.Lat))
             .ForMember(opt => opt.Lon, m => m.MapFrom(s => s.Lon))
             .ForMember(opt => opt.Alt, m => m.MapFrom(s => s.Alt))
             .ForMember(opt => opt.Description, m => m.MapFrom(s => s.Description))
             .ForMember(opt => opt.Radius, m => m.MapFrom(s => s.RestrictedRadius))
             .ForMember(opt => opt.AllowByPass, m => m.MapFrom(s => s.AllowBypass))
             .ForMember(opt => opt.Updater,opt => opt.Ignore());
            // From entity to model, the renames are reversed and Lat, Lon and Alt are cast to
            // float before they are assigned. Updater is again left unset.
            cfg.CreateMap<GeoLocationSqlServer, NCheck.Core.Model.GeoLocation>()
             .ForMember(opt => opt.LocationId, m => m.MapFrom(s => s.LocationId))
             .ForMember(opt => opt.Address, m => m.MapFrom(s => s.Address))
             .ForMember(opt => opt.Lat, m => m.MapFrom(s => (float)s.Lat))
             .ForMember(opt => opt.Lon, m => m.MapFrom(s => (float)s.Lon))
             .ForMember(opt => opt.Alt, m => m.MapFrom(s => (float)s.Alt))
             .ForMember(opt => opt.Description, m => m.MapFrom(s => s.Description))
             .ForMember(opt => opt.RestrictedRadius, m => m.MapFrom(s => s.Radius))
             .ForMember(opt => opt.AllowBypass, m => m.MapFrom(s => s.AllowByPass))
             .ForMember(opt => opt.Updater, opt => opt.Ignore());
        }

        /// <summary>
        /// Registers both directions for history records, pairing the model's Id with the entity's
        /// HistoryId.
        /// </summary>
        public static void CreateGeoLocationHistorySqlServerMap(IConfiguration cfg)
        {
            // MemberAccountId and Updater are ignored, so this map does not set them and
            // configuration validation does not report them as unmapped.
            cfg.CreateMap<GeoLocationHistoryImpl, GeoLocationHistorySqlServer>()
             .ForMember(opt => opt.HistoryId, m => m.MapFrom(s => s.Id))
             .ForMember(opt => opt.Address, m => m.MapFrom(s => s.Address))
             .ForMember(opt => opt.MemberId, m => m.MapFrom(s => s.MemberId))
             .ForMember(opt => opt.MemberAccountId, opt => opt.Ignore())
             .ForMember(opt => opt.ReferenceId, m => m.MapFrom(s => s.ReferenceId))
             .ForMember(opt => opt.ServiceName, m => m.MapFrom(s => s.ServiceName))
             .ForMember(opt => opt.AccessDeniedReason, m => m.MapFrom(s => s.AccessDeniedReason))
             .ForMember(opt => opt.AccessDeniedReasonDescription, m => m.MapFrom(s => s.AccessDeniedReasonDescription))
             .ForMember(opt => opt.Updater, opt => opt.Ignore())
             .ForMember(opt => opt.Favorite, m => m.MapFrom(s => s.Favorite))
             .ForMember(opt => opt.DeviceId, m => m.MapFrom(s => s.DeviceId))
             .ForMember(opt => opt.BypassReason, m => m.MapFrom(s => s.BypassReason))
             .ForMember(opt => opt.IsVerifyLocation, m => m.MapFrom(s => s.IsVerifyLocation))
             .ForMember(opt => opt.DueDateBypass, m => m.MapFrom(s => s.DueDateBypass));

            // HistoryId fills Id, so an entity-to-model-to-entity round trip keeps the same
            // identifier. Updater is not set on the model.
            cfg.CreateMap<GeoLocationHistorySqlServer, GeoLocationHistoryImpl>()
             .ForMember(opt => opt.Id, m => m.MapFrom(s => s.HistoryId))
             .ForMember(opt => opt.Address, m => m.MapFrom(s => s.Address))
             .ForMember(opt => opt.MemberId, m => m.MapFrom(s => s.MemberId))
             .ForMember(opt => opt.ReferenceId, m => m.MapFrom(s => s.ReferenceId))
             .ForMember(opt => opt.ServiceName, m => m.MapFrom(s => s.ServiceName))
             .ForMember(opt => opt.AccessDeniedReason, m => m.MapFrom(s => s.AccessDeniedReason))
             .ForMember(opt => opt.AccessDeniedReasonDescription, m => m.MapFrom(s => s.AccessDeniedReasonDescription))
             .ForMember(opt => opt.Updater, opt => opt.Ignore())
             .ForMember(opt => opt.Favorite, m => m.MapFrom(s => s.Favorite))
             .ForMember(opt => opt.DeviceId, m => m.MapFrom(s => s.DeviceId))
             .ForMember(opt => opt.BypassReason, m => m.MapFrom(s => s.BypassReason))
             .ForMember(opt => opt.IsVerifyLocation, m => m.MapFrom(s => s.IsVerifyLocation))
             .ForMember(opt => opt.DueDateBypass, m => m.MapFrom(s => s.DueDateBypass));
            }
           
        }
    }
