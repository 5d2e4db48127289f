/*
 * Sets up AutoMapper maps in both directions between the SQLite entity classes and the core model
 * types for external executables, routine jobs and customer custom user fields. Callers pass in a
 * configuration expression, and these maps are added to it before the mapper is built.
 */
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef;
using System;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {

        public static void SetMapperConfiguration(AutoMapper.MapperConfigurationExpression cfg)
        {
                // A null LastUpdatedTime in the entity reaches the model as DateTime.MinValue. The
                // reverse map below has no such rule, so MinValue is written back as a value, not
                // as null.
                cfg.CreateMap<Repositories.Ef.SQLite.ExternalExecutable, Core.Model.ExternalExecutable>()
                    .ForMember(p => p.LastUpdatedTime, con => con.MapFrom(src=>src.LastUpdatedTime ?? DateTime.MinValue)); 
                cfg.CreateMap<Core.Model.ExternalExecutable, Repositories.Ef.SQLite.ExternalExecutable>();

                // The Customer navigation is ignored, so the mapped entity carries only the
                // CustomerId key. The enum values are stored as their numeric long value.
                cfg.CreateMap<RoutineJob, Repositories.Ef.SQLite.RoutineJob>()
                     .ForMember(p => p.Customer, con => con.Ignore())
                     .ForMember(p => p.RoutineJobId, con => con.MapFrom(src => src.RoutineJobId))
                     .ForMember(p => p.CustomerId, con => con.MapFrom(src => src.CustomerId))
                     .ForMember(p => p.TaskId, con => con.MapFrom(src => src.TaskId))
                     .ForMember(p => p.Work, con => con.MapFrom(src => (long)src.Work))
                     .ForMember(p => p.Occurrence, con => con.MapFrom(src => (long)src.Occurrence))
                     .ForMember(p => p.CustomTime, con => con.MapFrom(src =>src.CustomTime));

                // Casting the stored long back to an enum does not check the number. A value with
                // no matching member still becomes that enum, for example (RoutineOccurrence)99.
                cfg.CreateMap<Repositories.Ef.SQLite.RoutineJob, RoutineJob>()
                     .ForMember(p => p.Customer, con => con.Ignore())
                     .ForMember(p => p.RoutineJobId, con => con.MapFrom(src => src.RoutineJobId))
                     .ForMember(p => p.CustomerId, con => con.MapFrom(src => src.CustomerId))
                     .ForMember(p => p.TaskId, con => con.MapFrom(src => src.TaskId))
                     .ForMember(p => p.RoutineWork, con => con.MapFrom(src => (RoutineWork)src.Work))
                     .ForMember(p => p.Occurrence, con => con.MapFrom(src => (RoutineOccurrence)src.Occurrence))
                     .ForMember(p => p.CustomTime, con => con.MapFrom(src => src.CustomTime));


                // Customer is ignored in both directions so only the key is copied. Members not
                // listed here are still mapped by matching name.
                cfg.CreateMap<CustomerToUserCustom, Repositories.Ef.SQLite.CustomerToUserCustom>()
             .ForMember(p => p.Customer, con => con.Ignore())
             .ForMember(p => p.CustomerId, con => con.MapFrom(src => src.CustomerId))
             .ForMember(p => p.FieldName, con => con.MapFrom(src => src.FieldName))
             .ForMember(p => p.ValueType, con => con.MapFrom(src => src.ValueType))
             .ForMember(p => p.DisplayText, con => con.MapFrom(src => src.DisplayText));


                cfg.CreateMap<Repositories.Ef.SQLite.CustomerToUserCustom, CustomerToUserCustom>()
             .ForMember(p => p.Customer, con => con.Ignore())
             .ForMember(p => p.CustomerId, con => con.MapFrom(src => src.CustomerId))
             .ForMember(p => p.FieldName, con => con.MapFrom(src => src.FieldName))
             .ForMember(p => p.ValueType, con => con.MapFrom(src => src.ValueType))
             .ForMember(p => p.DisplayText, con => con.MapFrom(src => src.DisplayText));


        }
    }
}
