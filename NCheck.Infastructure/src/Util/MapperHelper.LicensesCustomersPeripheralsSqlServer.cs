/*
 * Registers two-way AutoMapper mappings between the core model types and their SQL Server entity
 * types, plus an enum-to-int pair for MatchingSpeed. Everything goes into AutoMapper's static
 * Mapper, so CreateMap must run before any Mapper.Map call on these pairs. In the model-to-entity
 * direction, most maps ignore the entity's own key, so mapping onto an existing entity keeps its
 * stored id. In the entity-to-model direction, nullable columns are replaced with defaults such as
 * false, empty string, -1, Guid.Empty or DateTime.MinValue.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Neurotec;
using NCheck.Core.Model.NLib;
using NCheck.Infastructure.Repositories.Ef;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Client;
using System;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Each call adds the map for one type pair to the global configuration.
        /// </summary>
        public static void CreateMap()
        {
            // ConvertUsing replaces member-by-member mapping with a plain cast, so the enum is
            // stored as its underlying number.
            Mapper.CreateMap<MatchingSpeed, int>().ConvertUsing(speed => (int)speed);
            // The cast does not check that the number is a defined enum member, so an unexpected
            // stored value such as 99 still becomes a MatchingSpeed without an error.
            Mapper.CreateMap<int, MatchingSpeed>().ConvertUsing(speed => (MatchingSpeed)speed);
            // The key is ignored so that mapping onto an entity the context already tracks does
            // not overwrite its id.
            Mapper.CreateMap<RuntimeLicense, RuntimeLicenseSqlServer>()
               .ForMember(dest => dest.RuntimeLicenseId, opt => opt.Ignore());
            // A null Description falls back to the license Key, and a null Valid becomes false.
            Mapper.CreateMap<RuntimeLicenseSqlServer, RuntimeLicense>()
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description ?? src.Key))
                .ForMember(dest => dest.Valid, opt => opt.MapFrom(src => src.Valid ?? false));

            // Same pattern for customers: the entity key is left untouched and every other
            // matching member is copied by name.
            Mapper.CreateMap<Customer, CustomerSqlServer>()
               .ForMember(dest => dest.CustomerId, opt => opt.Ignore());
            // A null CustomerName becomes an empty string, so callers never receive a null name.
            Mapper.CreateMap<CustomerSqlServer, Customer>()
               .ForMember(dest => dest.CustomerName, opt => opt.MapFrom(src => src.CustomerName ?? string.Empty));

            Mapper.CreateMap<CustomerLicense, CustomerLicenseSqlServer>()
               .ForMember(dest => dest.CustomerLicenseId, opt => opt.Ignore());
            // A null Valid column reads as false.
            Mapper.CreateMap<CustomerLicenseSqlServer, CustomerLicense>()
                .ForMember(dest => dest.Valid, opt => opt.MapFrom(src => src.Valid ?? false));

            Mapper.CreateMap<Peripheral, PeripheralSqlServer>()
                .ForMember(dest => dest.PeripheralId, opt => opt.Ignore());
            // A negative CustomerId is turned into null, so with a CustomerId of -1 the model gets
            // no customer. A null Description or CustomerName becomes an empty string.
            Mapper.CreateMap<PeripheralSqlServer, Peripheral>()
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description ?? string.Empty))
                .ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.CustomerId < 0 ? null : src.CustomerId))
                .ForMember(dest => dest.CustomerName, opt => opt.MapFrom(src => src.CustomerName ?? string.Empty));

            Mapper.CreateMap<XCustomerPeripheral, XCustomerPeripheralSqlServer>()
                .ForMember(dest => dest.XCustomerPeripheralId, opt => opt.Ignore());
            // No overrides are set, so every member is copied by name.
            Mapper.CreateMap<XCustomerPeripheralSqlServer, XCustomerPeripheral>();

            Mapper.CreateMap<Event, EventSqlServer>()
                .ForMember(dest => dest.EventId, opt => opt.Ignore());
            // A null PeripheralId becomes Guid.Empty instead of null.
            Mapper.CreateMap<EventSqlServer, Event>()
                .ForMember(dest => dest.PeripheralId, opt => opt.MapFrom(src => src.PeripheralId == null ? Guid.Empty : src.PeripheralId))
                .ForMember(dest => dest.PeripheralName, opt => opt.MapFrom(src => src.PeripheralName ?? string.Empty));

            Mapper.CreateMap<Task, TaskSqlServer>()
                .ForMember(dest => dest.TaskId, opt => opt.Ignore());
            // A null Valid reads as false, as in the other entity-to-model maps.
            Mapper.CreateMap<TaskSqlServer, Task>()
                .ForMember(dest => dest.Valid, opt => opt.MapFrom(src => src.Valid ?? false));

            Mapper.CreateMap<CustomerPeripheralTask, CustomerPeripheralTaskSqlServer>()
                .ForMember(dest => dest.CustomerPeripheralTaskId, opt => opt.Ignore());
            // A null Valid reads as false.
            Mapper.CreateMap<CustomerPeripheralTaskSqlServer, CustomerPeripheralTask>()
                .ForMember(dest => dest.Valid, opt => opt.MapFrom(src => src.Valid ?? false));

            // The Customer member is ignored by name and is left unset by the mapping. Work and
            // Occurrence are explicitly cast to long before they are stored.
            Mapper.CreateMap<RoutineJob, RoutineJobSqlServer>()
               .ForMember("Customer", opt => opt.Ignore())
               .ForMember(dest => dest.RoutineJobId, opt => opt.MapFrom(src => src.RoutineJobId))
               .ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
               .ForMember(dest => dest.TaskId, opt => opt.MapFrom(src => src.TaskId))
               .ForMember(dest => dest.Work, opt => opt.MapFrom(src => (long)src.Work))
               .ForMember(dest => dest.Occurrence, opt => opt.MapFrom(src => (long)src.Occurrence))
               .ForMember(dest => dest.CustomTime, opt => opt.MapFrom(src => src.CustomTime));

            // Description and TargetState are ignored, so they keep the values they had before
            // mapping.
            Mapper.CreateMap<RoutineJobSqlServer, RoutineJob>()
               .ForMember("Description", opt => opt.Ignore())
               .ForMember(dest => dest.TargetState, opt => opt.Ignore());

            // Every member is listed explicitly except LastUpdatedBy, which is ignored and keeps
            // its current value on the entity.
            Mapper.CreateMap<ExternalExecutable, ExternalExecutableSqlServer>()
                .ForMember(dest => dest.ExternalExecutableId, opt => opt.MapFrom(src => src.ExternalExecutableId))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(dest => dest.ExecutablePath, opt => opt.MapFrom(src => src.ExecutablePath))
                .ForMember(dest => dest.Args, opt => opt.MapFrom(src => src.Args))
                .ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.CustomerId))
                .ForMember(dest => dest.TaskId, opt => opt.MapFrom(src => src.TaskId))
                .ForMember(dest => dest.EventId, opt => opt.MapFrom(src => src.EventId))
                .ForMember(dest => dest.PeripheralId, opt => opt.MapFrom(src => src.PeripheralId))
                .ForMember(dest => dest.PeripheralDesc, opt => opt.MapFrom(src => src.PeripheralDesc))
                .ForMember(dest => dest.ClientCode, opt => opt.MapFrom(src => src.ClientCode))
                .ForMember(dest => dest.LastUpdatedBy, opt => opt.Ignore())
                .ForMember(dest => dest.LastUpdatedTime, opt => opt.MapFrom(src => src.LastUpdatedTime));

            // Null CustomerId, TaskId and PeripheralId become -1, a null Args becomes false, and a
            // null LastUpdatedTime becomes DateTime.MinValue. For example, a row with no task
            // reads as TaskId -1. LastUpdatedBy is ignored in both directions.
            Mapper.CreateMap<ExternalExecutableSqlServer, ExternalExecutable>()
                .ForMember("LastUpdatedBy", opt => opt.Ignore())
                .ForMember(dest => dest.ExternalExecutableId, opt => opt.MapFrom(src => src.ExternalExecutableId))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(dest => dest.ExecutablePath, opt => opt.MapFrom(src => src.ExecutablePath))
                .ForMember(dest => dest.Args, opt => opt.MapFrom(src => src.Args ?? false))
                .ForMember(dest => dest.CustomerId, opt => opt.MapFrom(src => src.CustomerId ?? -1L))
                .ForMember(dest => dest.ClientCode, opt => opt.MapFrom(src => src.ClientCode))
                .ForMember(dest => dest.TaskId, opt => opt.MapFrom(src => src.TaskId ?? -1L))
                .ForMember(dest => dest.EventId, opt => opt.MapFrom(src => src.EventId))
                .ForMember(dest => dest.EventDescription, opt => opt.MapFrom(src => src.EventDescription))
                .ForMember(dest => dest.PeripheralId, opt => opt.MapFrom(src => src.PeripheralId ?? -1L))
                .ForMember(dest => dest.PeripheralDesc, opt => opt.MapFrom(src => src.PeripheralDesc))
                .ForMember(dest => dest.EventIds, opt => opt.MapFrom(src => src.EventIds))
                .ForMember(dest => dest.LastUpdatedTime, opt => opt.MapFrom(src => src.LastUpdatedTime ?? DateTime.MinValue));
        }
    }
}
