/*
 * Registers AutoMapper maps in both directions between the core geo-location model types and their
 * SQLite entity counterparts. Each method takes the shared mapper configuration and adds its own
 * pair of maps, so a caller must run them before the configuration is used. Three pairs are
 * covered: locations, location history, and links from locations to users.
 */
using AutoMapper;
using AutoMapper.EntityFramework;
using NCheck.Core.Persistent.Model;
using NCheck.Core.Model;
using NCheck.Core.Jobs;
using NCheck.Core.Sync;
using NCheck.Core.Model.Ver.v20;
using NCheck.Core.Util;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
		public static void DefaultGeoLocationMap( AutoMapper.IMapperConfiguration config )
        {
			// Only the AllowByPass member is configured explicitly here; AutoMapper fills the
			// remaining entity members by its name-matching conventions.
			config.CreateMap<NCheck.Core.Model.GeoLocation, NCheck.Infastructure.Repositories.Ef.SQLite.GeoLocation>().ForMember( opt => opt.AllowByPass, opt => opt.MapFrom( m => m.AllowBypass ) );
			// In this entity-to-model direction every member is listed, and Lat, Lon and Alt are
			// each passed through a float cast, so a double source value such as 12.3456789 would
			// arrive as roughly 12.345679.
			config.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.GeoLocation, NCheck.Core.Model.GeoLocation>().ForMember( opt => opt.LocationId, opt => opt.Ignore() ).ForMember( opt => opt.LocationId, opt => opt.MapFrom( m => m.LocationId ) ).ForMember( opt => opt.Address, opt => opt.MapFrom( m => m.Address ) ).ForMember( opt => opt.Lat, opt => opt.MapFrom( m => ( float )m.Lat ) ).ForMember( opt => opt.Lon, opt => opt.MapFrom( m => ( float )m.Lon ) ).ForMember( opt => opt.Alt, opt => opt.MapFrom( m => ( float )m.Alt ) ).ForMember( opt => opt.Description, opt => opt.MapFrom( m => m.Description ) ).ForMember( opt => opt.Radius, opt => opt.MapFrom( m => m.Radius ) ).ForMember( opt => opt.AllowBypass, opt => opt.MapFrom( m => m.AllowByPass ) );
		}

        /// <summary>
        /// History maps cast Lat, Lon and Alt to float in both directions, so a round trip stores
        /// the single-precision value.
        /// </summary>
        public static void DefaultGeoLocationHistoryMap( AutoMapper.IMapperConfiguration config )
        {
			config.CreateMap<NCheck.Core.Model.GeoLocationHistoryImpl, NCheck.Infastructure.Repositories.Ef.SQLite.GeoLocationHistory>().ForMember( opt => opt.Id, opt => opt.Ignore() ).ForMember( opt => opt.Id, opt => opt.MapFrom( m => m.Id ) ).ForMember( opt => opt.Address, opt => opt.MapFrom( m => m.Address ) ).ForMember( opt => opt.Lat, opt => opt.MapFrom( m => ( float )m.Lat ) ).ForMember( opt => opt.Lon, opt => opt.MapFrom( m => ( float )m.Lon ) ).ForMember( opt => opt.Alt, opt => opt.MapFrom( m => ( float )m.Alt ) );
			config.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.GeoLocationHistory, NCheck.Core.Model.GeoLocationHistoryImpl>().ForMember( opt => opt.Id, opt => opt.Ignore() ).ForMember( opt => opt.Id, opt => opt.MapFrom( m => m.Id ) ).ForMember( opt => opt.Address, opt => opt.MapFrom( m => m.Address ) ).ForMember( opt => opt.Lat, opt => opt.MapFrom( m => ( float )m.Lat ) ).ForMember( opt => opt.Lon, opt => opt.MapFrom( m => ( float )m.Lon ) ).ForMember( opt => opt.Alt, opt => opt.MapFrom( m => ( float )m.Alt ) );
        }

        public static void DefaultGeoLocationToUserMap( AutoMapper.IMapperConfiguration config )
        {
			// Only Id and UserId are named; any other link members rely on AutoMapper's name
			// matching.
			config.CreateMap<NCheck.Core.Model.GeoLocationToUser, NCheck.Infastructure.Repositories.Ef.SQLite.GeoLocationToUser>().ForMember( opt => opt.Id, opt => opt.Ignore() ).ForMember( opt => opt.Id, opt => opt.MapFrom( m => m.Id ) ).ForMember( opt => opt.UserId, opt => opt.MapFrom( m => m.UserId ) );
			// The reverse link map sets Id and UserId without a preceding Ignore call.
			config.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.GeoLocationToUser, NCheck.Core.Model.GeoLocationToUser>().ForMember( opt => opt.Id, opt => opt.MapFrom( m => m.Id ) ).ForMember( opt => opt.UserId, opt => opt.MapFrom( m => m.UserId ) );
        }

    }
}
