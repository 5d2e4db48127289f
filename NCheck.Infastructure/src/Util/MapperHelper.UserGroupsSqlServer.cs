/*
 * Converts user groups in both directions between the core model and the SQL Server entity, using
 * AutoMapper. The extension methods on MapperHelper hand off to UserGroupSqlServerMap. Its Map
 * overloads build one shared configuration the first time either is called, then create a mapper
 * from it on each call. Fields sit one slot lower in the entity: the model keeps the description
 * in StringField1 and the customer in LongField1, so entity StringField1 to StringField5 hold
 * model StringField2 to StringField6, and the long fields shift the same way.
 */
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using AutoMapper;
using System;
using System.Security.Cryptography;
using System.Security;
using NCheck.Infastructure.Repositories.Ef.MySql;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        #region UserGroup

        /// <summary>
        /// Copies the model's values onto the given entity through UserGroupSqlServerMap and
        /// returns the result.
        /// </summary>
        public static UserGroupSqlServer Map(this UserGroup src, UserGroupSqlServer dest, TransferMode mode)
        {
            return UserGroupSqlServerMap.Map(src, dest, mode);
        }

        /// <summary>
        /// The reverse of the method above: fills the given model from the entity.
        /// </summary>
        public static UserGroup Map(this UserGroupSqlServer src, UserGroup dest, TransferMode mode)
        {
            return UserGroupSqlServerMap.Map(src, dest, mode);
        }

        public static class UserGroupSqlServerMap
        {
            /// <summary>
            /// Stays null until the first Map call, which builds it through RegisterMappings; every
            /// later call reuses it.
            /// </summary>
            private static MapperConfiguration MapperConfiguration;

            private static void RegisterMappings()
            {
                MapperConfiguration = new MapperConfiguration(cfg =>
                {
                    #region TransferMode.EF2Model

                    // Wherever a nullable long is read into a plain long under this configuration,
                    // null becomes Int64.MinValue rather than failing; for example, a null long?
                    // value maps to -9223372036854775808.
                    cfg.CreateMap<long?, long>().ConvertUsing(s => s ?? Int64.MinValue);
                    
                    cfg.CreateMap<UserGroupSqlServer, UserGroup>()
                        .ForAllOtherMembers(opt => opt.Ignore());

                    cfg.CreateMap<UserGroupSqlServer, UserGroup>()
                        .ForMember(dest => dest.LongId, opt => opt.MapFrom(src => src.UserGroupId))
                        .ForMember(dest => dest.StringId, opt => opt.MapFrom(src => src.Name))
                        .ForMember(dest => dest.StringField1, opt => opt.MapFrom(src => src.Description))
                        .ForMember(dest => dest.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                        .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
                        .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.CustomerId))
                        .ForMember(dest => dest.StringField2, opt => opt.MapFrom(src => src.StringField1))
                        .ForMember(dest => dest.StringField3, opt => opt.MapFrom(src => src.StringField2))
                        .ForMember(dest => dest.StringField4, opt => opt.MapFrom(src => src.StringField3))
                        .ForMember(dest => dest.StringField5, opt => opt.MapFrom(src => src.StringField4))
                        .ForMember(dest => dest.StringField6, opt => opt.MapFrom(src => src.StringField5))
                        .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField1 ?? -1))
                        .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField2 ?? -1))
                        .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField3 ?? -1))
                        .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField4 ?? -1))
                        .ForMember(dest => dest.LongField6, opt => opt.MapFrom(src => src.LongField5 ?? -1))
                        .ForMember(dest => dest.UserGroupRole, opt => opt.MapFrom(src => (UserGroupRole)src.UserGroupRole));

                    #endregion

                    #region TransferMode.Model2EF

                    // Model to entity uses the same slot shift in reverse, with no -1 or MinValue
                    // translation. A -1 read out of the entity is therefore written back as -1,
                    // not as null.
                    cfg.CreateMap<UserGroup, UserGroupSqlServer>()
                        .ForMember(dest => dest.UserGroupId, opt => opt.MapFrom(src => src.LongId))
                        .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.StringId))
                        .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.StringField1))
                        .ForMember(dest => dest.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                        .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
                        .ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.LongField1))
                        .ForMember(dest => dest.StringField1, opt => opt.MapFrom(src => src.StringField2))
                        .ForMember(dest => dest.StringField2, opt => opt.MapFrom(src => src.StringField3))
                        .ForMember(dest => dest.StringField3, opt => opt.MapFrom(src => src.StringField4))
                        .ForMember(dest => dest.StringField4, opt => opt.MapFrom(src => src.StringField5))
                        .ForMember(dest => dest.StringField5, opt => opt.MapFrom(src => src.StringField6))
                        .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField2))
                        .ForMember(dest => dest.LongField2, opt => opt.MapFrom(src => src.LongField3))
                        .ForMember(dest => dest.LongField3, opt => opt.MapFrom(src => src.LongField4))
                        .ForMember(dest => dest.LongField4, opt => opt.MapFrom(src => src.LongField5))
                        .ForMember(dest => dest.LongField5, opt => opt.MapFrom(src => src.LongField6))
                        .ForMember(dest => dest.UserGroupRole, opt => opt.MapFrom(src => src.UserGroupRole))
                        .ForMember(dest => dest.OnlineUsers, opt => opt.Ignore());

                    #endregion
                });
            }

            public static UserGroupSqlServer Map(UserGroup src, UserGroupSqlServer dest, TransferMode mode)
            {
                // The configuration is built on the first call from either overload, so neither
                // direction needs any setup beforehand.
                if (MapperConfiguration == null) RegisterMappings();

                // Maps onto the caller's dest object and returns the mapped entity.
                return MapperConfiguration.CreateMapper().Map(src, dest);
            }

            public static UserGroup Map(UserGroupSqlServer src, UserGroup dest, TransferMode mode)
            {
                if (MapperConfiguration == null) RegisterMappings();

                // Same lazy setup as above, mapping the entity onto the caller's model object.
                return MapperConfiguration.CreateMapper().Map(src, dest);
            }
        }

        #endregion
    }
}
