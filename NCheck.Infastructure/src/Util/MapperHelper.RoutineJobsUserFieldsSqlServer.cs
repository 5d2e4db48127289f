/*
 * Sets up AutoMapper's static configuration once, the first time MapperHelper is used, by running
 * a series of configuration methods against a single setup expression. The methods shown here
 * define two-way maps between domain models and their SQL Server entity classes. Routine job maps
 * convert enum fields to and from short columns. Customer-to-user and customer-to-user-group
 * custom field maps rename fields between the two shapes and leave identity keys and tree-related
 * members unmapped.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Common;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using System;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// A static constructor runs once, before the first access to any MapperHelper member. An
        /// exception thrown inside Initialize surfaces as a TypeInitializationException, and the
        /// type then stays unusable for the rest of the process.
        /// </summary>
        static MapperHelper()
        {
            Mapper.Initialize(setup =>
            {
                #region Configure and Create Maps

                // Each call only registers maps on the shared setup expression, so a map is
                // available only if its configuration method is listed here.
                ConfigWorkflow(setup);
                ConfigFormata(setup);
                ConfigDocumentCategory(setup);
                ConfigDocument(setup);
                ConfigRoutine(setup);
                ConfigRoutineJob(setup);
                ConfigCustomer(setup);
                ConfigCountry(setup);
                ConfigIdentityType(setup);
                ConfigIdentityRegionType(setup);
                ConfigUserManagement(setup);
                ConfigCustomerToUserCustom(setup);
                ConfigCustomerToUserGroupCustom(setup);
                ConfigAppConfig(setup);

                #endregion
            });
        }

        #region Configurations

        /// <summary>
        /// Enums are stored as short columns. Going from a stored value to the enum is a plain
        /// cast, so a column value with no matching enum member still produces an enum value rather
        /// than an error.
        /// </summary>
        private static void ConfigRoutineJob(IMapperConfigurationExpression expression)
        {
            expression.CreateMap<RoutineJobSqlServer, RoutineJob>()
                .ForMember(opt => opt.RoutineJobId, opt => opt.MapFrom(source => source.RoutineJobId))
                .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(source => source.CustomerId))
                .ForMember(opt => opt.TaskId, opt => opt.MapFrom(source => source.TaskId))
                .ForMember(opt => opt.Work, opt => opt.MapFrom(source => (RoutineWork)source.RoutineWork))
                .ForMember(opt => opt.Occurrence, opt => opt.MapFrom(source => (RoutineOccurrence)source.Occurrence))
                .ForMember(opt => opt.CustomTime, opt => opt.MapFrom(source => source.CustomTime));

            // RoutineSettings is ignored, so mapping a RoutineJob onto an entity never assigns
            // that property.
            expression.CreateMap<RoutineJob, RoutineJobSqlServer>()
                .ForMember(opt => opt.RoutineJobId, opt => opt.MapFrom(source => source.RoutineJobId))
                .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(source => source.CustomerId))
                .ForMember(opt => opt.TaskId, opt => opt.MapFrom(source => source.TaskId))
                .ForMember(opt => opt.RoutineWork, opt => opt.MapFrom(source => (short)source.Work))
                .ForMember(opt => opt.Occurrence, opt => opt.MapFrom(source => (short)source.Occurrence))
                .ForMember(opt => opt.CustomTime, opt => opt.MapFrom(source => source.CustomTime))
                .ForMember(opt => opt.RoutineSettings, opt => opt.Ignore());
        }

        private static void ConfigCustomerToUserCustom(IMapperConfigurationExpression expression)
        {
            // The entity key CustomerToUserCustomId is ignored, so mapping a domain object to an
            // entity never sets the key.
            expression.CreateMap<CustomerToUserCustom, CustomerToUserCustomSqlServer>()
                .ForMember(d => d.CustomerToUserCustomId, opt => opt.Ignore())
                .ForMember(d => d.CustomerId, opt => opt.MapFrom(source => source.CustomerId))
                .ForMember(d => d.FieldName, opt => opt.MapFrom(source => source.FieldName))
                .ForMember(d => d.ValueType, opt => opt.MapFrom(source => source.ValueType))
                .ForMember(d => d.DisplayText, opt => opt.MapFrom(source => source.DisplayText));

            // Member names differ between the two shapes, so each pairing is spelled out. For
            // example, FieldName feeds CustomFiledName and DisplayText feeds CustomValueList.
            // HasChild is not filled from the entity.
            expression.CreateMap<CustomerToUserCustomSqlServer, CustomerToUserCustom>()
                .ForMember(d => d.HasChild, opt => opt.Ignore())
                .ForMember(d => d.Customersids, opt => opt.MapFrom(source => source.CustomerId))
                .ForMember(d => d.CustomFiledName, opt => opt.MapFrom(source => source.FieldName))
                .ForMember(d => d.CustomValueType, opt => opt.MapFrom(source => source.ValueType))
                .ForMember(d => d.CustomValueList, opt => opt.MapFrom(source => source.DisplayText));
        }

        private static void ConfigCustomerToUserGroupCustom(IMapperConfigurationExpression expression)
        {
            // This follows the same pattern as the user custom map. The entity key
            // CutomerToUserGroupId is ignored when mapping from the domain model.
            expression.CreateMap<CustomerToUserGroupCustom, CustomerToUserGroupCustomSqlServer>()
                .ForMember(d => d.CutomerToUserGroupId, opt => opt.Ignore())
                .ForMember(d => d.CustomerId, opt => opt.MapFrom(source => source.CustomerId))
                .ForMember(d => d.FieldName, opt => opt.MapFrom(source => source.FieldName))
                .ForMember(d => d.ValueType, opt => opt.MapFrom(source => source.ValueType))
                .ForMember(d => d.DisplayText, opt => opt.MapFrom(source => source.DisplayText));

            // Id, ChildCustomer, HasChild and CutomerToUserGroupId are ignored, so after mapping
            // from an entity they hold whatever the new domain object is constructed with.
            expression.CreateMap<CustomerToUserGroupCustomSqlServer, CustomerToUserGroupCustom>()
                .ForMember(d => d.CutomerToUserGroupId, opt => opt.Ignore())
                .ForMember(d => d.Customersids, opt => opt.MapFrom(source => source.CustomerId))
                .ForMember(d => d.CustomFiledName, opt => opt.MapFrom(source => source.FieldName))
                .ForMember(d => d.CustomValueType, opt => opt.MapFrom(source => source.ValueType))
                .ForMember(d => d.CustomValueList, opt => opt.MapFrom(source => source.DisplayText))
                .ForMember(d => d.Id, opt => opt.Ignore())
                .ForMember(d => d.ChildCustomer, opt => opt.Ignore())
                .ForMember(d => d.HasChild, opt => opt.Ignore());
        }

        #endregion
    }
}
