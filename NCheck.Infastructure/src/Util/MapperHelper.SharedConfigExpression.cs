/*
 * Registers AutoMapper maps between core model types and EF SQLite entity or config UI types, and
 * also builds standalone mapper configurations on request. The four Config methods add their maps
 * to one shared static configuration expression and then call Mapper.Initialize with it. Maps
 * therefore pile up across calls, and each later Initialize takes in whatever earlier calls added,
 * so the last call leaves the static Mapper with every map set registered so far.
 * CreateMap<Source> instead returns a fresh IConfigurationProvider for each call, chosen by source
 * type and direction, and never touches the shared expression.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Security;
using NCheck.Infastructure.Security;
using NCheck.Infastructure.Util;
using NCheck.Infastructure.Repositories.Ef.SQLite.Util;
using System;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        /// <summary>
        /// Shared by every Config method. Maps added here stay for the life of the process, so
        /// calling a Config method again adds its CreateMap calls a second time to the same
        /// expression.
        /// </summary>
        private static readonly MapperConfigurationExpression MapperConfig = new MapperConfigurationExpression();

        /// <summary>
        /// Registers both directions between the core ExternalExecutable model and the SQLite
        /// entity, then reinitializes the static Mapper with everything in the shared expression.
        /// </summary>
        public static void ConfigExternalExecutableMapper()
        {
            // Adds a handler that answers any failed assembly load with the executing assembly.
            // Each call of this method adds another handler.
            System.AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                return System.Reflection.Assembly.GetExecutingAssembly();
            };
            // Model to entity. ExternalExecutableId is ignored, so mapping onto an existing entity
            // keeps its key. The names that differ are paired by hand: PeripheralDescription goes
            // to PeripheralDesc, and LastUpdatedTime goes to LastUpdated.
            MapperConfig.CreateMap<NCheck.Core.Model.ExternalExecutable, NCheck.Infastructure.Repositories.Ef.SQLite.ExternalExecutable>()
                       .ForMember(dbo => dbo.ExternalExecutableId, opt => opt.Ignore())
                       .ForMember(dbo => dbo.Description, opt => opt.MapFrom(dbop => dbop.Description))
                       .ForMember(dbo => dbo.ExecutablePath, opt => opt.MapFrom(dbop => dbop.ExecutablePath))
                       .ForMember(dbo => dbo.Args, opt => opt.MapFrom(dbop => dbop.Args))
                       .ForMember(dbo => dbo.CustomerId, opt => opt.MapFrom(dbop => dbop.CustomerId))
                       .ForMember(dbo => dbo.ClientCode, opt => opt.MapFrom(dbop => dbop.ClientCode))
                       .ForMember(dbo => dbo.TaskId, opt => opt.MapFrom(dbop => dbop.TaskId))
                       .ForMember(dbo => dbo.EventId, opt => opt.MapFrom(dbop => dbop.EventId))
                       .ForMember(dbo => dbo.EventDescription, opt => opt.MapFrom(dbop => dbop.EventDescription))
                       .ForMember(dbo => dbo.PeripheralId, opt => opt.MapFrom(dbop => dbop.PeripheralId))
                       .ForMember(dbo => dbo.PeripheralDesc, opt => opt.MapFrom(dbop => dbop.PeripheralDescription))
                       .ForMember(dbo => dbo.EventIds, opt => opt.MapFrom(dbop => dbop.EventIds))
                       .ForMember(dbo => dbo.LastUpdated, opt => opt.MapFrom(dbop => dbop.LastUpdatedTime));
            // Entity to model. The model's Id is ignored by name, and the entity key goes to
            // ExecutableId. Null entity values get defaults: Args becomes false, and CustomerId,
            // TaskId and PeripheralId become -1. For example, an entity with a null TaskId yields
            // a model with TaskId -1.
            MapperConfig.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.ExternalExecutable, NCheck.Core.Model.ExternalExecutable>()
                        .ForMember("Id", opt => opt.Ignore())
                        .ForMember(dbo => dbo.ExecutableId, opt => opt.MapFrom(dbop => dbop.ExternalExecutableId))
                        .ForMember(dbo => dbo.Description, opt => opt.MapFrom(dbop => dbop.Description))
                        .ForMember(dbo => dbo.ExecutablePath, opt => opt.MapFrom(dbop => dbop.ExecutablePath))
                        .ForMember(dbo => dbo.Args, opt => opt.MapFrom(dbop => dbop.Args ?? false))
                        .ForMember(dbo => dbo.CustomerId, opt => opt.MapFrom(dbop => dbop.CustomerId ?? -1))
                        .ForMember(dbo => dbo.ClientCode, opt => opt.MapFrom(dbop => dbop.ClientCode))
                        .ForMember(dbo => dbo.TaskId, opt => opt.MapFrom(dbop => dbop.TaskId ?? -1))
                        .ForMember(dbo => dbo.EventId, opt => opt.MapFrom(dbop => dbop.EventId))
                        .ForMember(dbo => dbo.EventDescription, opt => opt.MapFrom(dbop => dbop.EventDescription))
                        .ForMember(dbo => dbo.PeripheralId, opt => opt.MapFrom(dbop => dbop.PeripheralId ?? -1))
                        .ForMember(dbo => dbo.PeripheralDescription, opt => opt.MapFrom(dbop => dbop.PeripheralDesc))
                        .ForMember(dbo => dbo.EventIds, opt => opt.MapFrom(dbop => dbop.EventIds))
                        .ForMember(dbo => dbo.LastUpdatedTime, opt => opt.MapFrom(dbop => dbop.LastUpdated));
            // Must come after the CreateMap calls above, or the static Mapper would not see them.
            Mapper.Initialize(MapperConfig);
        }
        /// <summary>
        /// Registers DataSet maps in both directions, then reinitializes the static Mapper with the
        /// whole shared expression.
        /// </summary>
        public static void ConfigDataSetMapper()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                return System.Reflection.Assembly.GetExecutingAssembly();
            };
            // No ForMember calls, so AutoMapper pairs properties by matching names only. A
            // property renamed on one side alone stops being copied.
            MapperConfig.CreateMap<NCheck.Core.Model.DataSet, NCheck.Infastructure.Repositories.Ef.SQLite.DataSet>();
            MapperConfig.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.DataSet, NCheck.Core.Model.DataSet>();
            Mapper.Initialize(MapperConfig);

        }
        /// <summary>
        /// Unlike the other Config methods, this one adds no AssemblyResolve handler.
        /// </summary>
        public static void ConfigEventMapper()
        {
            // The entity property is spelled PerperialId, so it has to be paired by hand with
            // PeripheralId in both directions.
            MapperConfig.CreateMap<NCheck.Core.Model.EvtArgs, NCheck.Infastructure.Repositories.Ef.SQLite.DataSetEvent>()
                .ForMember(dbo => dbo.PerperialId, opt => opt.MapFrom(dbop => dbop.PeripheralId));
            MapperConfig.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.DataSetEvent, NCheck.Core.Model.EvtArgs>()
                .ForMember(dbo => dbo.PeripheralId, opt => opt.MapFrom(dbop => dbop.PerperialId));
            // Only the model-to-entity direction is registered for EvtType and Event, and it
            // matches properties by name only.
            MapperConfig.CreateMap<NCheck.Core.Model.EvtType, NCheck.Infastructure.Repositories.Ef.SQLite.Event>();
            Mapper.Initialize(MapperConfig);
            

        }
        /// <summary>
        /// Registers maps between the config UI EvtType and EvtTypeModel, turning the Evt-prefixed
        /// id names into the shorter TypeId, SubTypeId, CatalogId and TopicId.
        /// </summary>
        public static void ConfigUtilityMapper()
        {
            System.AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                return System.Reflection.Assembly.GetExecutingAssembly();
            };
            MapperConfig.CreateMap<NCheck.Infastructure.ConfigUI.Util.Concrete.EvtType, EvtTypeModel>()
                    .ForMember(dbo => dbo.TypeId, opt => opt.MapFrom(dbop => dbop.EvtTypeId))
                        .ForMember(dbo => dbo.SubTypeId, opt => opt.MapFrom(dbop => dbop.EvtSubTypeId))
                        .ForMember(dbo => dbo.CatalogId, opt => opt.MapFrom(dbop => dbop.EvtCatalogId))
                        .ForMember(dbo => dbo.TopicId, opt => opt.MapFrom(dbop => dbop.EvtTopicId));

            // Reverse direction. A null id on EvtTypeModel becomes 0; for example, a SubTypeId of
            // null gives an EvtSubTypeId of 0.
            MapperConfig.CreateMap<EvtTypeModel, NCheck.Infastructure.ConfigUI.Util.Concrete.EvtType>()
                  .ForMember(dbo => dbo.EvtTypeId, opt => opt.MapFrom(dbop => dbop.TypeId ?? 0))
                      .ForMember(dbo => dbo.EvtSubTypeId, opt => opt.MapFrom(dbop => dbop.SubTypeId ?? 0))
                      .ForMember(dbo => dbo.EvtCatalogId, opt => opt.MapFrom(dbop => dbop.CatalogId ?? 0))
                      .ForMember(dbo => dbo.EvtTopicId, opt => opt.MapFrom(dbop => dbop.TopicId ?? 0));
            Mapper.Initialize(MapperConfig);


        }
        /// <summary>
        /// Selects the mapping direction for CreateMap&lt;Source&gt;: ToModel maps toward the core
        /// model, and ToServiceMOdel maps from it.
        /// </summary>
        public enum SourceType
        {
            ToModel,
            ToServiceMOdel
        }
        /// <summary>
        /// 返回方法中只需要定义出源数据的类型
        /// </summary>
        public static IConfigurationProvider CreateMap<Source>(SourceType sourceType = SourceType.ToModel ) where Source : class
        {
            // Stays null when no branch below matches, for example ToServiceMOdel with the
            // unqualified EvtType. The caller then receives null.
            IConfigurationProvider cf = null;
            // The four checks are separate if statements, not else-if. If more than one matched,
            // the last one to assign cf would win.
            try
            {
                // The branch is taken when IsEqual reports that Source is the unqualified EvtType.
                // Null ids become 0 on the core model.
                if(typeof(Source).IsEqual(typeof(EvtType)) && sourceType==SourceType.ToModel)
                {
                    cf = new MapperConfiguration(cfg => cfg.CreateMap<EvtType, NCheck.Core.Model.EvtType>()
                    .ForMember(dbo => dbo.EvtTypeId, opt => opt.MapFrom(dbop => dbop.EvtTypeId ?? 0))
                    .ForMember(dbo => dbo.EvtSubTypeId, opt => opt.MapFrom(dbop => dbop.EvtSubTypeId ?? 0))
                    .ForMember(dbo => dbo.EvtCatalogId, opt => opt.MapFrom(dbop => dbop.EvtCatalogId ?? 0))
                    .ForMember(dbo => dbo.EvtTopicId, opt => opt.MapFrom(dbop => dbop.EvtTopicId ?? 0)));
                }
                if (typeof(Source).IsEqual(typeof(ExternalExecutable)) && sourceType == SourceType.ToModel)
                {
                    // Entity key goes to the model's Id. A null ExecutablePath is replaced by a
                    // string, so the model never gets null for the path. Unlike
                    // ConfigExternalExecutableMapper, this map applies no -1 or false defaults.
                    cf = new MapperConfiguration(cfg => cfg.CreateMap<ExternalExecutable, NCheck.Core.Model.ExternalExecutable>()
                        .ForMember(dbo => dbo.Id, opt => opt.MapFrom(dbop => dbop.ExternalExecutableId))
                        .ForMember(dbo => dbo.ExecutablePath, opt => opt.MapFrom(dbop => dbop.ExecutablePath ?? ""))
                        .ForMember(dbo => dbo.Args, opt => opt.MapFrom(dbop => dbop.Args))
                        .ForMember(dbo => dbo.CustomerId, opt => opt.MapFrom(dbop => dbop.CustomerId))
                        .ForMember(dbo => dbo.ClientCode, opt => opt.MapFrom(dbop => dbop.ClientCode))
                        .ForMember(dbo => dbo.TaskId, opt => opt.MapFrom(dbop => dbop.TaskId))
                        .ForMember(dbo => dbo.EventId, opt => opt.MapFrom(dbop => dbop.EventId))
                        .ForMember(dbo => dbo.EventDescription, opt => opt.MapFrom(dbop => dbop.EventDescription))
                        .ForMember(dbo => dbo.PeripheralId, opt => opt.MapFrom(dbop => dbop.PeripheralId))
                        .ForMember(dbo => dbo.PeripheralDescription, opt => opt.MapFrom(dbop => dbop.PeripheralDesc))
                    .ForMember(dbo => dbo.LastUpdatedTime, opt => opt.MapFrom(dbop => dbop.LastUpdated))
                        .ForMember(dbo => dbo.EventIds, opt => opt.MapFrom(dbop => dbop.EventIds))
                        .ForMember(dbo => dbo.Description, opt => opt.MapFrom(dbop => dbop.Description)));
                    
                }
                if (typeof(Source).IsEqual(typeof( NCheck.Core.Model.EvtType)) && sourceType == SourceType.ToServiceMOdel)
                {
                    // A straight copy of the four ids with no null handling.
                    cf = new MapperConfiguration(cfg => cfg.CreateMap<NCheck.Core.Model.EvtType, EvtType>()
                        .ForMember(dbo => dbo.EvtTypeId, opt => opt.MapFrom(dbop => dbop.EvtTypeId))
                    .ForMember(dbo => dbo.EvtSubTypeId, opt => opt.MapFrom(dbop => dbop.EvtSubTypeId))
                    .ForMember(dbo => dbo.EvtCatalogId, opt => opt.MapFrom(dbop => dbop.EvtCatalogId))
                    .ForMember(dbo => dbo.EvtTopicId, opt => opt.MapFrom(dbop => dbop.EvtTopicId)));
                }
                if (typeof(Source).IsEqual(typeof(NCheck.Core.Model.ExternalExecutable)) && sourceType == SourceType.ToServiceMOdel)
                {
                    // Model Id goes to ExternalExecutableId. A null Description falls back to
                    // ExecutablePath, so a model with no description but a path set produces an
                    // entity whose description is that path.
                    cf = new MapperConfiguration(cfg => cfg.CreateMap<NCheck.Core.Model.ExternalExecutable, ExternalExecutable>()
                        .ForMember(dbo => dbo.ExternalExecutableId, opt => opt.MapFrom(dbop => dbop.Id))
                        .ForMember(dbo => dbo.ExecutablePath, opt => opt.MapFrom(dbop => dbop.ExecutablePath ?? ""))
                        .ForMember(dbo => dbo.Args, opt => opt.MapFrom(dbop => dbop.Args))
                        .ForMember(dbo => dbo.CustomerId, opt => opt.MapFrom(dbop => dbop.CustomerId))
                        .ForMember(dbo => dbo.ClientCode, opt => opt.MapFrom(dbop => dbop.ClientCode))
                        .ForMember(dbo => dbo.TaskId, opt => opt.MapFrom(dbop => dbop.TaskId))
                        .ForMember(dbo => dbo.EventId, opt => opt.MapFrom(dbop => dbop.EventId))
                        .ForMember(dbo => dbo.EventDescription, opt => opt.MapFrom(dbop => dbop.EventDescription))
                        .ForMember(dbo => dbo.PeripheralId, opt => opt.MapFrom(dbop => dbop.PeripheralId))
                        .ForMember(dbo => dbo.PeripheralDesc, opt => opt.MapFrom(dbop => dbop.PeripheralDescription))
                    .ForMember(dbo => dbo.LastUpdated, opt => opt.MapFrom(dbop => dbop.LastUpdatedTime))
                        .ForMember(dbo => dbo.EventIds, opt => opt.MapFrom(dbop => dbop.EventIds))
                        .ForMember(dbo => dbo.Description, opt => opt.MapFrom(dbop => dbop.Description ?? dbop.ExecutablePath)));
                }


                // The configuration is returned unsealed into a mapper. The caller must call
                // CreateMapper on it before mapping anything.
                return cf;

            }
            catch (Exception ex)
            {
                // Rethrows unchanged, which keeps the original stack trace. The try/catch
                // therefore has no effect on what callers see.
                throw;
            }
        }
    }
}
