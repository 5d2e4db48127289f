namespace NCheck.Infastructure.Util
{
    using System;
    using AutoMapper;
    using NCheck.Core.Model;
    using NCheck.Infastructure.Repositories.Ef.SQLite;
    using NCheck.Infastructure.Repositories.Ef.SQLite.Event;
    using NCheck.Infastructure.Repositories.Ef.SQLite.EventPolicyInfo;
    using NCheck.Infastructure.Repositories.Ef.SQLite.Log;
    using NCheck.Infastructure.Repositories.Ef.SQLite.MemberInfo;
    using NCheck.Infastructure.Repositories.Ef.SQLite.Option;
    using NCheck.Infastructure.Repositories.Ef.SQLite.User;
    using Task = NCheck.Infastructure.Repositories.Ef.SQLite.Task;

    /// <summary>
    /// The mapper helper.
    /// </summary>
    public static partial class MapperHelper
    {
        #region Public Methods

        /// <summary>
        /// The create mappers.
        /// </summary>
        public static void CreateMappers()
        {
            // Mapper.CreateMap adds to the static configuration, so maps registered elsewhere are
            // kept; run it once at startup, before the
            // first Mapper.Map call. Nullable store columns become sentinel values here: a missing
            // ModifiedDate becomes DateTime.MinValue, and missing second counts for work time,
            // overtime, the restricted in/out windows and LongField1 become -1. Code that reads a
            // Task must therefore treat -1 as "not set" and never as a real offset; for example,
            // an OTStartSeconds of -1 must not be used as one second before midnight.
            // EventExecutionPolicy is a plain numeric cast, so a stored value with no matching
            // enum member still maps without error and yields an unnamed enum value.
            // AttendantRequired is the only member computed by TaskEditableLongResolverReverse, so
            // the rules for it live in that resolver rather than here.
            AutoMapper.Mapper.CreateMap<Repositories.Ef.SQLite.Task, NCheck.Core.Model.Task>()
                    .ForMember(
                        dest => dest.EventExecutionPolicy, 
                        opt => opt.MapFrom(src => (NCheck.Core.Model.EventExecutionPolicy)src.EventExecutionPolicy))
                    .ForMember(dest => dest.AttendantRequired, opt => opt.ResolveUsing<TaskEditableLongResolverReverse>())
                    .ForMember(dest => dest.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate))
                    .ForMember(
                        dest => dest.ModifiedDate, 
                        opt => opt.MapFrom(src => src.ModifiedDate ?? DateTime.MinValue))
                    .ForMember(dest => dest.DefaultUserGroupId, opt => opt.MapFrom(src => src.DefaultUserGroupId))
                    .ForMember(dest => dest.AttendantEnabled, opt => opt.MapFrom(src => src.AttendantEnabled))
                    .ForMember(dest => dest.SystemId, opt => opt.MapFrom(src => src.SystemId))
                    .ForMember(
                        dest => dest.WorkTimeSeconds, 
                        opt => opt.MapFrom(src => src.WorkTimeSeconds ?? -1))
                    .ForMember(dest => dest.EnableOT, opt => opt.MapFrom(src => src.EnableOT))
                    .ForMember(dest => dest.OTStartSeconds, opt => opt.MapFrom(src => src.OTStartSeconds ?? -1))
                    .ForMember(dest => dest.OTEndSeconds, opt => opt.MapFrom(src => src.OTEndSeconds ?? -1))
                    .ForMember(dest => dest.RestrictIn, opt => opt.MapFrom(src => src.RestrictIn))
                    .ForMember(
                        dest => dest.RestrictedInStartSeconds, 
                        opt => opt.MapFrom(src => src.RestrictedInStartSeconds ?? -1))
                    .ForMember(
                        dest => dest.RestrictedInEndSeconds, 
                        opt => opt.MapFrom(src => src.RestrictedInEndSeconds ?? -1))
                    .ForMember(dest => dest.RestrictOut, opt => opt.MapFrom(src => src.RestrictOut))
                    .ForMember(
                        dest => dest.RestrictedOutStartSeconds, 
                        opt => opt.MapFrom(src => src.RestrictedOutStartSeconds ?? -1))
                    .ForMember(
                        dest => dest.RestrictedOutEndSeconds, 
                        opt => opt.MapFrom(src => src.RestrictedOutEndSeconds ?? -1))
                    .ForMember(dest => dest.StringField1, opt => opt.MapFrom(src => src.StringField1))
                    .ForMember(dest => dest.StringField2, opt => opt.MapFrom(src => src.StringField2))
                    .ForMember(dest => dest.StringField3, opt => opt.MapFrom(src => src.StringField3))
                    .ForMember(dest => dest.StringField4, opt => opt.MapFrom(src => src.StringField4))
                    .ForMember(dest => dest.StringField5, opt => opt.MapFrom(src => src.StringField5))
                    .ForMember(dest => dest.LongField1, opt => opt.MapFrom(src => src.LongField1 ?? -1));
        }
        #endregion
    }
}
