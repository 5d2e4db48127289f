/*
 * Registers AutoMapper maps both ways between the domain setting and external executable models
 * and their SQL Server entity types on the static Mapper. Both methods are private members of the
 * partial MapperHelper, so something in that class must call them before any Map call for these
 * type pairs.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        private static void ConfigureSetting()
        {
            // Members left unlisted still map by AutoMapper's same-name convention. The explicit
            // list matters mainly for the last line, which renames LastUpdatedDate to
            // LastUpdatedTime.
            Mapper.CreateMap<DbSetting, SettingsSqlServer>()
            .ForMember(dest => dest.SettingsKey, opts => opts.MapFrom(src => src.SettingsKey))
            .ForMember(dest => dest.SettingsValue, opts => opts.MapFrom(src => src.SettingsValue))
            .ForMember(dest => dest.CustomerId, opts => opts.MapFrom(src => src.CustomerId))
            .ForMember(dest => dest.LastUpdatedTime, opts => opts.MapFrom(src => src.LastUpdatedDate));

            var settingMap = Mapper.CreateMap<SettingsSqlServer, DbSetting>();
            // Every DbSetting member is ignored first. The following ForMember calls then switch
            // back on only the listed ones, so any other DbSetting member keeps its default after
            // mapping.
            settingMap.ForAllMembers(opt => opt.Ignore());
            settingMap
            .ForMember(dest => dest.SettingsId, opts => opts.MapFrom(src => src.SettingsId))
            .ForMember(dest => dest.SettingsKey, opts => opts.MapFrom(src => src.SettingsKey))
            .ForMember(dest => dest.SettingsValue, opts => opts.MapFrom(src => src.SettingsValue))
            .ForMember(dest => dest.CustomerId, opts => opts.MapFrom(src => src.CustomerId))
            .ForMember(dest => dest.LastUpdatedDate, opts => opts.MapFrom(src => src.LastUpdatedTime));

        }

        private static void ConfigureExternalExecutable()
        {
            var executableMap = Mapper.CreateMap<ExternalExecutable, ExternalExecutableSqlServer>();
            // Same ignore-then-opt-in pattern. A member added to ExternalExecutableSqlServer stays
            // unmapped until it is listed below.
            executableMap.ForAllMembers(opt => opt.Ignore());
            executableMap
                .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Id))
                .ForMember(dest => dest.Description, opts => opts.MapFrom(src => src.Description))
                .ForMember(dest => dest.ExecutablePath, opts => opts.MapFrom(src => src.ExecutablePath))
                .ForMember(dest => dest.EventArgs, opts => opts.MapFrom(src => src.EventArgs))
                .ForMember(dest => dest.CustomerId, opts => opts.MapFrom(src => src.CustomerId))
                .ForMember(dest => dest.ClientCode, opts => opts.MapFrom(src => src.ClientCode))
                .ForMember(dest => dest.TaskId, opts => opts.MapFrom(src => src.TaskId))
                .ForMember(dest => dest.EventId, opts => opts.MapFrom(src => src.EventId))
                .ForMember(dest => dest.EventDescription, opts => opts.MapFrom(src => src.EventDescription))
                .ForMember(dest => dest.PeripheralId, opts => opts.MapFrom(src => src.PeripheralId))
                .ForMember(dest => dest.PeripheralDescription, opts => opts.MapFrom(src => src.PeripheralDescription))
                .ForMember(dest => dest.EventIds, opts => opts.MapFrom(src => src.EventIds));

            // The reverse map has no overrides, so it relies entirely on members with matching
            // names.
            Mapper.CreateMap<ExternalExecutableSqlServer, ExternalExecutable>();

        }

    }
}
