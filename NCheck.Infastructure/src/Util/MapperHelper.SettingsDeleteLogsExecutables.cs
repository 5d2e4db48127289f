/*
 * Registers two-way AutoMapper maps between Core.Model types and the SQLite entity types for
 * settings, delete logs and external executables. Everything is set up in a single call to the
 * static Mapper.Initialize, so CreateCoreMaps must run before any Mapper.Map call that uses these
 * type pairs. The static Mapper holds one configuration, so another Initialize call elsewhere
 * would replace these maps rather than add to them. Each pair is listed explicitly because several
 * property names differ between the two sides.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SQLite;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Call once at startup. Every map below ignores or explicitly sets its properties, so a
        /// later rename on either side needs a matching change here.
        /// </summary>
        public static void CreateCoreMaps()
        {
            // The global:: prefix makes AutoMapper resolve from the root namespace, not relative
            // to NCheck.Infastructure.Util.
            global::AutoMapper.Mapper.Initialize(cfg =>
            {
                #region Setting Mapper Initialisation

                // Maps core DbSetting to Setting. Explicit MapFrom calls are needed where the
                // names differ, such as SettingId to SettingsId and LastUpdatedDate to
                // LastUpdatedTime. Id is ignored, so the mapped Setting keeps its default Id.
                cfg.CreateMap<Core.Model.DbSetting, Setting>()
                    .ForMember(dest => dest.SettingsId, source => source.MapFrom(src => src.SettingId))
                    .ForMember(dest => dest.SettingsKey, source => source.MapFrom(src => src.SettingsKey))
                    .ForMember(dest => dest.SettingsValue, source => source.MapFrom(src => src.SettingsValue))
                    .ForMember(dest => dest.CustomerId, source => source.MapFrom(src => src.CustomerId))
                    .ForMember(dest => dest.LastUpdatedTime, source => source.MapFrom(src => src.LastUpdatedDate))
                    .ForMember(dest => dest.Id, source => source.Ignore())
                    ;

                // This mirrors the map above, with SettingsId going back to SettingId. Id is again
                // ignored, so a DbSetting built from a Setting has its Id left at the default.
                cfg.CreateMap<Setting, Core.Model.DbSetting>()
                    .ForMember(dest => dest.SettingsKey, source => source.MapFrom(src => src.SettingsKey))
                    .ForMember(dest => dest.SettingsValue, source => source.MapFrom(src => src.SettingsValue))
                    .ForMember(dest => dest.CustomerId, source => source.MapFrom(src => src.CustomerId))
                    .ForMember(dest => dest.LastUpdatedDate, source => source.MapFrom(src => src.LastUpdatedTime))
                    .ForMember(dest => dest.SettingId, source => source.MapFrom(src => src.SettingsId))
                    .ForMember(dest => dest.Id, source => source.Ignore())
                    ;

                #endregion Setting Mapper Initialisation

                #region DeleteLog Mapper

                //mapping from database model to core model
                cfg.CreateMap<Repositories.Ef.SQLite.DeleteLog, Core.Model.DeleteLog>()
                    .ForMember(dest => dest.DeleteLogId, source => source.MapFrom(src => src.DeleteLogId))
                    .ForMember(dest => dest.CustomerId, source => source.MapFrom(src => src.CustomerId))
                    .ForMember(dest => dest.EntityId, source => source.MapFrom(src => src.EntityId))
                    .ForMember(dest => dest.EntityType, source => source.MapFrom(src => src.EntityType))
                    .ForMember(dest => dest.DeletedTime, source => source.MapFrom(src => src.DeletedDate))
                    .ForMember(dest => dest.Description, source => source.MapFrom(src => src.Description))
                    .ForMember(dest => dest.Id, source => source.Ignore()) // Ignore the inherited Id property.
                    ;

                // EntityType is written as its ToString() form, so the entity stores text. The
                // reverse map copies EntityType directly, so a round trip depends on AutoMapper
                // converting that text back to the core property's type.
                cfg.CreateMap<Core.Model.DeleteLog, Repositories.Ef.SQLite.DeleteLog>()
                    .ForMember(dest => dest.DeleteLogId, source => source.MapFrom(src => src.DeleteLogId))
                    .ForMember(dest => dest.CustomerId, source => source.MapFrom(src => src.CustomerId))
                    .ForMember(dest => dest.EntityId, source => source.MapFrom(src => src.EntityId))
                    .ForMember(dest => dest.EntityType, source => source.MapFrom(src => src.EntityType.ToString()))
                    .ForMember(dest => dest.DeletedDate, source => source.MapFrom(src => src.DeletedTime))
                    .ForMember(dest => dest.Description, source => source.MapFrom(src => src.Description))
                    .ForMember(dest => dest.Id, source => source.Ignore()) // Ignore the inherited Id property.
                    ;
                #endregion DeleteLog Mapper

                #region ExternalExecutable Mapper

                //mapping from database model to core model
                cfg.CreateMap<Repositories.Ef.SQLite.ExternalExecutable, Core.Model.ExternalExecutable>()
                    .ForMember(dest => dest.Id, source => source.MapFrom(src => src.Id))
                    .ForMember(dest => dest.Description, source => source.MapFrom(src => src.Description))
                    .ForMember(dest => dest.ExecutablePath, source => source.MapFrom(src => src.ExecutablePath))
                    .ForMember(dest => dest.EventArgs, source => source.MapFrom(src => src.EventArgs))
                    .ForMember(dest => dest.KeyInfo, source => source.Ignore())
                    ;
                
                // Unlike the other maps, Id is copied in both directions here. KeyInfo is ignored
                // both ways, so it is never persisted, and a core ExternalExecutable loaded from
                // storage keeps KeyInfo at its default value.
                cfg.CreateMap<Core.Model.ExternalExecutable, Repositories.Ef.SQLite.ExternalExecutable>()
                    .ForMember(dest => dest.Id, source => source.MapFrom(src => src.Id))
                    .ForMember(dest => dest.Description, source => source.MapFrom(src => src.Description))
                    .ForMember(dest => dest.ExecutablePath, source => source.MapFrom(src => src.ExecutablePath))
                    .ForMember(dest => dest.EventArgs, source => source.MapFrom(src => src.EventArgs))
                    .ForMember(dest => dest.KeyInfo, source => source.Ignore())
                    ;
                #endregion ExternalExecutable Mapper
            });

        }
    }
}
