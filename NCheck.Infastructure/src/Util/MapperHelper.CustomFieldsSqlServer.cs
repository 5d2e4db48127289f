/*
 * Registers AutoMapper's static mappings between the SQL Server entity types and the core model
 * types for customer custom-field definitions covering user groups, tasks, locations and events.
 * Everything is set up in a single configuration call, so it has to run before any code calls the
 * static mapper for these types. Task, location and event fields map in both directions, while
 * user-group fields only map from the SQL type to the core type. Each map copies the field name,
 * value type and display text, and the task, location and event maps also copy the customer id.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        #region [ Mapper ]

        /// <summary>
        /// Mapper.Initialize builds the static configuration from scratch. Calling this again
        /// discards any maps set up by an earlier Initialize call, so every map the program needs
        /// must be registered inside this lambda.
        /// </summary>
        public static void MapFormsToSql()
        {
            Mapper.Initialize(cfg =>
            {
                #region [ User - UserGroup]
                // The user-group map has no ForAllOtherMembers(Ignore), so any other members with
                // matching names are also copied by convention. The task and location SQL-to-core
                // maps ignore every member they do not list, so only their four named members are
                // filled. The event SQL-to-core map has no such ignore and copies by convention as
                // well. Every core-to-SQL map ignores "Id", so the destination entity keeps
                // whatever Id it already had, or its default value.
                cfg
                .CreateMap<CustomerToUserGroupCustomSqlServer, CustomerToUserGroupCustom>()
                .ForMember(o => o.FieldName, opt => opt.MapFrom(src => src.FieldName))
                .ForMember(o => o.ValueType, opt => opt.MapFrom(src => src.ValueType))
                .ForMember(o => o.DisplayText, opt => opt.MapFrom(src => src.DisplayText));
                #endregion
                #region [ GROUP - TASK ]

                //Sql->Core 
                cfg
                    .CreateMap<CustomerToTaskCustomSqlServer, CustomerToTaskCustom>()
                    .ForMember(o => o.ValueType, opt => opt.MapFrom(src => src.ValueType))
                    .ForMember(o => o.FieldName, opt => opt.MapFrom(src => src.FieldName))
                    .ForMember(o => o.DisplayText, opt => opt.MapFrom(src => src.DisplayText))
                    .ForMember(o => o.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                    .ForAllOtherMembers(opt => opt.Ignore());
                //Core->Sql
                cfg
                    .CreateMap<CustomerToTaskCustom, CustomerToTaskCustomSqlServer>()
                    .ForMember(o => o.ValueType, opt => opt.MapFrom(k => k.ValueType))
                    .ForMember(o => o.FieldName, opt => opt.MapFrom(k => k.FieldName))
                    .ForMember(o => o.DisplayText, opt => opt.MapFrom(k => k.DisplayText))
                    .ForMember(o => o.CustomerId, opt => opt.MapFrom(k => k.CustomerId))
                    .ForMember("Id", opt => opt.Ignore());

                #endregion

                #region [SERVICE-REGİON]

                //Sql->Core 
                cfg
                    .CreateMap<CustomerToLocationCustomSqlServer, CustomerToLocationCustom>()
                    .ForMember(o => o.ValueType, opt => opt.MapFrom(src => src.ValueType))
                    .ForMember(o => o.FieldName, opt => opt.MapFrom(src => src.FieldName))
                    .ForMember(o => o.DisplayText, opt => opt.MapFrom(src => src.DisplayText))
                    .ForMember(o => o.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                    .ForAllOtherMembers(opt => opt.Ignore());
                //Core->Sql
                cfg
                    .CreateMap<CustomerToLocationCustom, CustomerToLocationCustomSqlServer>()
                    .ForMember(o => o.ValueType, opt => opt.MapFrom(k => k.ValueType))
                    .ForMember(o => o.FieldName, opt => opt.MapFrom(k => k.FieldName))
                    .ForMember(o => o.DisplayText, opt => opt.MapFrom(k => k.DisplayText))
                    .ForMember(o => o.CustomerId, opt => opt.MapFrom(k => k.CustomerId))
                    .ForMember("Id", opt => opt.Ignore());

                #endregion

                #region [GROUP-EVENT]

                //Sql->Core 
                cfg
                    .CreateMap<CustomerToEventCustomSqlServer, CustomerToEventCustom>()
                    .ForMember(o => o.ValueType, opt => opt.MapFrom(src => src.ValueType))
                    .ForMember(o => o.FieldName, opt => opt.MapFrom(src => src.FieldName))
                    .ForMember(o => o.DisplayText, opt => opt.MapFrom(src => src.DisplayText))
                    .ForMember(o => o.CustomerId, opt => opt.MapFrom(src => src.CustomerId));
                //Core->Sql 
                cfg
                    .CreateMap<CustomerToEventCustom, CustomerToEventCustomSqlServer>()
                    .ForMember(o => o.ValueType, opt => opt.MapFrom(k => k.ValueType))
                    .ForMember(o => o.FieldName, opt => opt.MapFrom(k => k.FieldName))
                    .ForMember(o => o.DisplayText, opt => opt.MapFrom(k => k.DisplayText))
                    .ForMember(o => o.CustomerId, opt => opt.MapFrom(k => k.CustomerId))
                    .ForMember("Id", opt => opt.Ignore());
                #endregion
            });
        }
        #endregion
    }
}
