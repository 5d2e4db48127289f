/*
 * Registers two AutoMapper maps on a shared configuration expression, one in each direction
 * between the domain User and the SQL Server row type UserSqlServer. Fetch builds the
 * User-to-UserSqlServer map, and Insert builds the reverse, renaming columns to domain members.
 * Both only add maps, so each must run before the configuration is built for its direction to
 * exist.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
	public static class MapperHelper
	{
		public static void Fetch(IMapperConfigurationExpression cfg)
		{
			// Members not listed here fall back to AutoMapper's same-name matching. Only the
			// generic fields and DisablePassword are named explicitly.
			var map = cfg.CreateMap<User, UserSqlServer>();

			map.ForMember(dest => dest.StringField1, opt => opt.MapFrom(src => src.StringField1));
			map.ForMember(dest => dest.StringField2, opt => opt.MapFrom(src => src.StringField2));
			map.ForMember(dest => dest.StringField3, opt => opt.MapFrom(src => src.StringField3));
			map.ForMember(dest => dest.StringField4, opt => opt.MapFrom(src => src.StringField4));
			map.ForMember(dest => dest.StringField5, opt => opt.MapFrom(src => src.StringField5));

			map.ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1));
			map.ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField2));
			map.ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField3));
			map.ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField4));
			map.ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField5));

			map.ForMember(dest => dest.DisablePassword, opt => opt.MapFrom(src => src.DisablePassword));
		}

		public static void Insert(IMapperConfigurationExpression cfg)
		{
			var map = cfg.CreateMap<UserSqlServer, User>();

			// These members are ignored by their string names, so User's own ten generic fields
			// are never filled from the row.
			for (var i = 1; i <= 5; i++)
				map.ForMember($"StringField{i}", opt => opt.Ignore());

			for (var i = 1; i <= 5; i++)
				map.ForMember($"LongField{i}", opt => opt.Ignore());

			map.ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.UserId));

			map.ForMember(dest => dest.UserName, opt => opt.MapFrom(src => src.LoginName));

			map.ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.FirstName));
			map.ForMember(dest => dest.Surname, opt => opt.MapFrom(src => src.LastName));
			map.ForMember(dest => dest.EmailAddress, opt => opt.MapFrom(src => src.Email));
			map.ForMember(dest => dest.PhotoData, opt => opt.MapFrom(src => src.Photo));

			// The stored number is cast to UserStatus without a range check, so a value with no
			// named member still maps.
			map.ForMember(dest => dest.Status, opt => opt.MapFrom(src => (UserStatus)src.Status));
			map.ForMember(dest => dest.CreatedAt, opt => opt.MapFrom(src => src.CreatedDate));
			map.ForMember(dest => dest.UpdatedAt, opt => opt.MapFrom(src => src.ModifiedDate));
			map.ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.CustomerId));
			map.ForMember(dest => dest.DisablePassword, opt => opt.MapFrom(src => src.DisablePassword));

			// ProfileId takes the row's StringField1, even though User's own StringField1 stays
			// ignored above.
			map.ForMember(dest => dest.ProfileId, opt => opt.MapFrom(src => src.StringField1));
		}
	}
}
