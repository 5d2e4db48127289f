/*
 * Registers two-way AutoMapper maps between the domain UserGroup and the SQLite entity UserGroup
 * on the static Mapper. Because the maps live in that global configuration, CreateMap must run
 * before any Mapper.Map call between these types. Members that are not listed are filled by
 * AutoMapper's same-name matching.
 */
using AutoMapper;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        /// <summary>
        /// Changes global AutoMapper state rather than returning a configuration, so callers must
        /// run it before mapping between these types.
        /// </summary>
        public static void CreateMap()
        {
            // Domain to entity: only StringField4, StringField5 and LongField1 through LongField5
            // are configured explicitly, and every other entity member is copied by name.
            Mapper.CreateMap<UserGroup, Repositories.Ef.SQLite.UserGroup>()
                .ForMember(opt => opt.StringField4, x => x.MapFrom(y => y.StringField4))
                .ForMember(opt => opt.StringField5, x => x.MapFrom(y => y.StringField5))
                .ForMember(opt => opt.LongField1, x => x.MapFrom(y => y.LongField1))
                .ForMember(opt => opt.LongField2, x => x.MapFrom(y => y.LongField2))
                .ForMember(opt => opt.LongField3, x => x.MapFrom(y => y.LongField3))
                .ForMember(opt => opt.LongField4, x => x.MapFrom(y => y.LongField4))
                .ForMember(opt => opt.LongField5, x => x.MapFrom(y => y.LongField5));

            // Entity to domain: Id is ignored, and UserGroupRole is cast to the UserGroupRole
            // enum. A null LongField becomes -1, so a null LongField1 maps to -1 while 42 stays
            // 42.
            Mapper.CreateMap<Repositories.Ef.SQLite.UserGroup, UserGroup>()
                .ForMember("Id", opt => opt.Ignore())
                .ForMember(opt => opt.UserGroupId, x => x.MapFrom(y => y.UserGroupId))
                .ForMember(opt => opt.Name, x => x.MapFrom(y => y.Name))
                .ForMember(opt => opt.Description, x => x.MapFrom(y => y.Description))
                .ForMember(opt => opt.UserGroupRole, x => x.MapFrom(y => (UserGroupRole)y.UserGroupRole))
                .ForMember(opt => opt.CreatedDate, x => x.MapFrom(y => y.CreatedDate))
                .ForMember(opt => opt.ModifiedDate, x => x.MapFrom(y => y.ModifiedDate))
                .ForMember(opt => opt.CustomerId, x => x.MapFrom(y => y.CustomerId))
                .ForMember(opt => opt.StringField1, x => x.MapFrom(y => y.StringField1))
                .ForMember(opt => opt.StringField2, x => x.MapFrom(y => y.StringField2))
                .ForMember(opt => opt.StringField3, x => x.MapFrom(y => y.StringField3))
                .ForMember(opt => opt.StringField4, x => x.MapFrom(y => y.StringField4))
                .ForMember(opt => opt.StringField5, x => x.MapFrom(y => y.StringField5))
                .ForMember(opt => opt.LongField1, x => x.MapFrom(y => (y.LongField1 ?? -1)))
                .ForMember(opt => opt.LongField2, x => x.MapFrom(y => (y.LongField2 ?? -1)))
                .ForMember(opt => opt.LongField3, x => x.MapFrom(y => (y.LongField3 ?? -1)))
                .ForMember(opt => opt.LongField4, x => x.MapFrom(y => (y.LongField4 ?? -1)))
                .ForMember(opt => opt.LongField5, x => x.MapFrom(y => (y.LongField5 ?? -1)));
        }
    }
}
