/*
 * Registers AutoMapper maps between the domain models for tasks, kiosks and branches and their SQL
 * Server entity types, and wraps the task map in two conversion methods. InitializeConvertor must
 * run before either Convert overload, because the maps live in the static Mapper that both
 * directions read, and AutoMapper throws when asked to map a pair it has no map for. The task map
 * is spelled out member by member, while kiosks and branches are mapped by matching member names
 * in both directions.
 */
using System.Threading.Tasks;
using AutoMapper;
using Module.Utility;
using NCheck.Core.Interface.Data;
using NCheck.Core.Model;
using NCheck.Infastructure.Data.Context;



namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        
        /// <summary>
        /// Each call adds maps to the process-wide static Mapper configuration, so this belongs in
        /// startup code that runs before any repository converts data.
        /// </summary>
        public static void InitializeConvertor()
        {
            
            // Task is written as Core.Model.Task because System.Threading.Tasks is also imported,
            // and a bare Task would be ambiguous.
            Mapper.CreateMap<Core.Model.Task, NCheck.Infastructure.Repositories.Ef.SqlServer.TaskSqlServer>()
                        .ForMember(dest => dest.EventPolicy, opt => opt.MapFrom(src => src.EventPolicy))
                        .ForMember(dest => dest.UserGroup, opt => opt.ResolveUsing<TaskEditableLongResolverSqlServer>())
                        .ForMember(dest => dest.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                        .ForMember(dest => dest.ModifiedDate, opt => opt.MapFrom(src => src.ModifiedDate))
                        .ForMember(dest => dest.DefaultUserGroupId, opt => opt.MapFrom(src => src.DefaultUserGroupId))
                        .ForMember(dest => dest.IsAttanedantEnabled, opt => opt.MapFrom(src => src.IsAttanedantEnabled))
                        .ForMember(dest => dest.SystemType, opt => opt.MapFrom(src => src.SystemId))
                        .ForMember(dest => dest.WorkTimeInSeconds, opt => opt.MapFrom(src => src.WorkTmeInSeconds))
                        .ForMember(dest => dest.EnableOT, opt => opt.MapFrom(src => src.EnableOT))
                        .ForMember(dest => dest.OTStartInSeconds, opt => opt.MapFrom(src => src.OTStartInSeconds))
                        .ForMember(dest => dest.OTEndInSeconds, opt => opt.MapFrom(src => src.OTEndInSeconds))
                        .ForMember(dest => dest.RestrictedIn, opt => opt.MapFrom(src => src.RestrictedIn))
                        .ForMember(dest => dest.RestrictedInStartInSeconds, opt => opt.MapFrom(src => src.RestrictedInStartInSeconds))
                        .ForMember(dest => dest.RestrictedInEndInSeconds, opt => opt.MapFrom(src => src.RestrictedInEndInSeconds))
                        .ForMember(dest => dest.RestrictedOut, opt => opt.MapFrom(src => src.RestrictedOut))
                        .ForMember(dest => dest.RestrictedOutStartInSeconds, opt => opt.MapFrom(src => src.RestrictedOutStartInSeconds))
                        .ForMember(dest => dest.RestrictedOutEndInSeconds, opt => opt.MapFrom(src => src.RestrictedOutEndInSeconds))
                        .ForMember(dest => dest.StringField1, opt => opt.MapFrom(src => src.StringField1))
                        .ForMember(dest => dest.StringField2, opt => opt.MapFrom(src => src.StringField2))
                        .ForMember(dest => dest.StringField3, opt => opt.MapFrom(src => src.StringField3))
                        .ForMember(dest => dest.StringField4, opt => opt.MapFrom(src => src.StringField4))
                        .ForMember(dest => dest.StringField5, opt => opt.MapFrom(src => src.StringField5))
                        .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1))
                        .ReverseMap()
                        .ForMember(dest => dest.SystemId, opt => opt.MapFrom(src => src.SystemType))
                        .ForMember(dest => dest.WorkTmeInSeconds, opt => opt.MapFrom(src => src.WorkTimeInSeconds));

           // Kiosk and Branch rely on identical member names on both sides, so a member renamed on
           // either side would need its own ForMember here.
           Mapper.CreateMap<Core.Model.Kiosk, NCheck.Infastructure.Repositories.Ef.SqlServer.KioskSqlServer>().ReverseMap();
            Mapper.CreateMap<Core.Model.Branch, NCheck.Infastructure.Repositories.Ef.SqlServer.BranchSqlServer>().ReverseMap();
        }

        /// <summary>
        /// Builds a new TaskSqlServer from the domain task through the map above.
        /// </summary>
        public static NCheck.Infastructure.Repositories.Ef.SqlServer.TaskSqlServer Convert(Core.Model.Task task)
        {
            return Mapper.Map<Core.Model.Task, NCheck.Infastructure.Repositories.Ef.SqlServer.TaskSqlServer>(task);
        }

        /// <summary>
        /// Builds a domain Task from the entity, taking SystemId and WorkTmeInSeconds from
        /// SystemType and WorkTimeInSeconds.
        /// </summary>
        public static Core.Model.Task Convert(NCheck.Infastructure.Repositories.Ef.SqlServer.TaskSqlServer task)
        {
            return Mapper.Map<NCheck.Infastructure.Repositories.Ef.SqlServer.TaskSqlServer, Core.Model.Task>(task);
        }

    }
}
