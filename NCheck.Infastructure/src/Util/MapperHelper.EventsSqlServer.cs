/*
 * Registers AutoMapper maps in both directions between the core Event model and the SQL Server
 * entity EventSqlServer on the static Mapper. Configuration has to run before any Mapper.Map call
 * between these two types. Both maps rename StartTime and EndTime to Start and End.
 */
using System;
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        public static void Configuration()
        {
            // Occurrence is cast to long to fit the entity member. Creator is filled by
            // CreatorValueResolver rather than copied from a source member.
            Mapper.CreateMap<Event, EventSqlServer>()
            .ForMember(x => x.EventId, opt => opt.MapFrom(k => k.EventId))
            .ForMember(x => x.Description, opt => opt.MapFrom(k => k.Description))
            .ForMember(x => x.Start, opt => opt.MapFrom(k => k.StartTime))
            .ForMember(x => x.End, opt => opt.MapFrom(k => k.EndTime))
            .ForMember(x => x.Occurrence, opt => opt.MapFrom(k => (long)k.Occurrence))
            .ForMember(x => x.Creator, opt => opt.ResolveUsing<CreatorValueResolver>())
            .ForMember(x => x.CreatedDate, opt => opt.MapFrom(k => k.CreatedDate))
            .ForMember(x => x.ModifiedDate, opt => opt.MapFrom(k => k.ModifiedDate))
            .ForMember(x => x.SystemId, opt => opt.MapFrom(k => k.SystemId))
            .ForMember(x => x.StringField1, opt => opt.MapFrom(k => k.StringField1))
            .ForMember(x => x.StringField2, opt => opt.MapFrom(k => k.StringField2))
            .ForMember(x => x.StringField3, opt => opt.MapFrom(k => k.StringField3))
            .ForMember(x => x.StringField4, opt => opt.MapFrom(k => k.StringField4))
            .ForMember(x => x.StringField5, opt => opt.MapFrom(k => k.StringField5))
            .ForMember(x => x.LongField1, opt => opt.MapFrom(k => k.LongField1))
            .ForMember(x => x.LongField2, opt => opt.MapFrom(k => k.LongField2))
            .ForMember(x => x.LongField3, opt => opt.MapFrom(k => k.LongField3))
            .ForMember(x => x.LongField4, opt => opt.MapFrom(k => k.LongField4))
            .ForMember(x => x.LongField5, opt => opt.MapFrom(k => k.LongField5))
            ;


            // Members not listed here are left to AutoMapper's matching by name. Extension1 is
            // ignored, so it keeps its default value. A null End becomes DateTime.MinValue, so
            // EndTime is never left unset.
            Mapper.CreateMap<EventSqlServer, Event>()
            .ForMember(x => x.Extension1, opt => opt.Ignore())
            .ForMember(x => x.EventId, opt => opt.MapFrom(k => k.EventId))
            .ForMember(x => x.Description, opt => opt.MapFrom(k => k.Description))
            .ForMember(x => x.StartTime, opt => opt.MapFrom(k => k.Start))
            .ForMember(x => x.EndTime, opt => opt.MapFrom(k => k.End ?? DateTime.MinValue));
        }
    }
}
