/*
 * Builds one AutoMapper configuration with three maps: SQL Server event rows to core events, and
 * media formats in both directions. It returns the configuration rather than a mapper, so callers
 * create the mapper from it. Missing numbers become -1 and a missing modified date becomes
 * DateTime.MinValue, so core objects get these values in place of nulls.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
	public static partial class MapperHelper
	{
		/// <summary>
		/// Config mapping for Media Quality SQL Server
		/// </summary>
		public static MapperConfiguration SetMappingMediaQuality()
		{
			var config = new MapperConfiguration(cfg =>
			{
				// Generic StringField1-5 and LongField1-5 columns map to named properties. For
				// example, a null Occurrence gives EventId -1, and LongField1 = 42 gives StationId
				// 42. IsDuty is filled by MyIgnoreResolver.
				cfg.CreateMap<EventSqlServer, Event>()
					.ForMember(dest => dest.EventId
						, opt => opt.MapFrom(src => (src.Occurrence != null) ? (int)src.Occurrence : -1))
					.ForMember(dest => dest.IsDuty
						, opt => opt.ResolveUsing<MyIgnoreResolver>())
					.ForMember(dest => dest.CreatedTime
						, opt => opt.MapFrom(src => src.CreatedDate))
					.ForMember(dest => dest.ModifiedTime
						, opt => opt.MapFrom(src => src.ModifiedDate ?? System.DateTime.MinValue))
					.ForMember(dest => dest.Source
						, opt => opt.MapFrom(src => src.SystemId))
					.ForMember(dest => dest.FirstName
						, opt => opt.MapFrom(src => src.StringField1))
					.ForMember(dest => dest.LastName
						, opt => opt.MapFrom(src => src.StringField2))
					.ForMember(dest => dest.UserName
						, opt => opt.MapFrom(src => src.StringField3))
					.ForMember(dest => dest.Details
						, opt => opt.MapFrom(src => src.StringField4))
					.ForMember(dest => dest.OldFeedbackUrl
						, opt => opt.MapFrom(src => src.StringField5))
					.ForMember(dest => dest.StationId
						, opt => opt.MapFrom(src => src.LongField1 ?? -1))
					.ForMember(dest => dest.AgencyId
						, opt => opt.MapFrom(src => src.LongField2 ?? -1))
					.ForMember(dest => dest.PeripheralId
						, opt => opt.MapFrom(src => src.LongField3 ?? -1))
					.ForMember(dest => dest.PurposeId
						, opt => opt.MapFrom(src => src.LongField4 ?? -1))
					.ForMember(dest => dest.RoleId
						, opt => opt.MapFrom(src => src.LongField5 ?? -1))
					;

				// IsDeleted is ignored by its string name, so mapping from the core model leaves
				// it unset. MediaFormatIndex supplies Ordinal.
				cfg.CreateMap<MediaFormat, MediaFormatSqlServer>()
					.ForMember("IsDeleted"
						, opt => opt.Ignore())
					.ForMember(dest => dest.Id
						, opt => opt.MapFrom(src => src.MediaFormatId))
					.ForMember(dest => dest.PeripheralTypeId
						, opt => opt.MapFrom(src => src.PeripheralId))
					.ForMember(dest => dest.Ordinal
						, opt => opt.MapFrom(src => src.MediaFormatIndex))
					.ForMember(dest => dest.Description
						, opt => opt.MapFrom(src => src.Description))
					;

				// MediaFormatIndex is ignored, so it keeps its default after mapping back. Members
				// not listed map by matching names.
				cfg.CreateMap<MediaFormatSqlServer, MediaFormat>()
					.ForMember("MediaFormatIndex"
						, opt => opt.Ignore())
					.ForMember(dest => dest.MediaFormatId
						, opt => opt.MapFrom(src => src.MediaFormatId))
					.ForMember(dest => dest.PeripheralId
						, opt => opt.MapFrom(src => src.PeripheralId))
					;
			}); 

			return config;
		}
	}
}
