/*
 * Supplies AutoMapper per-member configuration callbacks for the link records between geo
 * locations and users, user groups and devices. It maps both ways between the NCheck.Core.Model
 * types and the SQLite Entity Framework types, and also maps a report schedule view to its entity.
 * Each method gets the option object for one destination member and either ignores it or binds it
 * to a same-named source property through MapFrom. The class holds no state, so the callbacks can
 * be registered in any order, and each affects only the member it is attached to.
 */
using System.Runtime.CompilerServices;
using AutoMapper;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        private sealed partial class MemberOptions
        {
            /// <summary>
            /// Model to entity: the entity member is filled from the model's GeoLocId. MapFrom
            /// takes an expression, so AutoMapper reads the property each time a map runs, not when
            /// this callback runs. NoInlining, here and on every method below, keeps the JIT from
            /// inlining the method into its caller.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapGeoLocIdFromUserModel(IMemberConfigurationExpression<GeoLocationToUser, Infastructure.Repositories.Ef.SQLite.GeoLocationToUser, long> opt)
            {
                opt.MapFrom<long>(s => s.GeoLocId);
            }

            /// <summary>
            /// The member type is object rather than long, so this one callback fits a destination
            /// member of any type. Ignore leaves that member unset by the map and stops
            /// AutoMapper's configuration validation from reporting it as unmapped.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IgnoreUserEntityMember(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUser, GeoLocationToUser, object> opt)
            {
                opt.Ignore();
            }

            /// <summary>
            /// Entity to model: Id, UserId and GeoLocId are copied across as long with no
            /// conversion. A zero key in the entity therefore arrives as zero in the model.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapIdFromUserEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUser, GeoLocationToUser, long> opt)
            {
                opt.MapFrom<long>(src => src.Id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapUserIdFromUserEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUser, GeoLocationToUser, long> opt)
            {
                opt.MapFrom<long>(src => src.UserId);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapGeoLocIdFromUserEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUser, GeoLocationToUser, long> opt)
            {
                opt.MapFrom<long>(src => src.GeoLocId);
            }

            /// <summary>
            /// User group, model to entity: this object-typed Ignore and the three long mappings
            /// below follow the same pattern as the user methods, with UserGroupId in place of
            /// UserId.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IgnoreUserGroupModelMember(IMemberConfigurationExpression<GeoLocationToUserGroup, Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, object> opt)
            {
                opt.Ignore();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapIdFromUserGroupModel(IMemberConfigurationExpression<GeoLocationToUserGroup, Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, long> opt)
            {
                opt.MapFrom<long>(s => s.Id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapUserGroupIdFromUserGroupModel(IMemberConfigurationExpression<GeoLocationToUserGroup, Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, long> opt)
            {
                opt.MapFrom<long>(s => s.UserGroupId);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapGeoLocIdFromUserGroupModel(IMemberConfigurationExpression<GeoLocationToUserGroup, Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, long> opt)
            {
                opt.MapFrom<long>(s => s.GeoLocId);
            }

            /// <summary>
            /// Reverse direction of the user group mapping: the source is the SQLite entity and the
            /// destination is the core model. These callbacks cannot be swapped with the model-side
            /// ones above, even though their lambdas read the same property names, because the
            /// generic arguments differ.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IgnoreUserGroupEntityMember(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, GeoLocationToUserGroup, object> opt)
            {
                opt.Ignore();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapIdFromUserGroupEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, GeoLocationToUserGroup, long> opt)
            {
                opt.MapFrom<long>(src => src.Id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapUserGroupIdFromUserGroupEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, GeoLocationToUserGroup, long> opt)
            {
                opt.MapFrom<long>(src => src.UserGroupId);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapGeoLocIdFromUserGroupEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToUserGroup, GeoLocationToUserGroup, long> opt)
            {
                opt.MapFrom<long>(src => src.GeoLocId);
            }

            /// <summary>
            /// Device links repeat the user group layout in both directions, keyed by DeviceId, and
            /// each long is copied unchanged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IgnoreDeviceModelMember(IMemberConfigurationExpression<GeoLocationToDevice, Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, object> opt)
            {
                opt.Ignore();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapIdFromDeviceModel(IMemberConfigurationExpression<GeoLocationToDevice, Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, long> opt)
            {
                opt.MapFrom<long>(s => s.Id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapDeviceIdFromDeviceModel(IMemberConfigurationExpression<GeoLocationToDevice, Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, long> opt)
            {
                opt.MapFrom<long>(s => s.DeviceId);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapGeoLocIdFromDeviceModel(IMemberConfigurationExpression<GeoLocationToDevice, Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, long> opt)
            {
                opt.MapFrom<long>(s => s.GeoLocId);
            }

            /// <summary>
            /// Entity to model for devices. The generic arguments, not the lambda, decide which map
            /// a callback can be attached to.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IgnoreDeviceEntityMember(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, GeoLocationToDevice, object> opt)
            {
                opt.Ignore();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapIdFromDeviceEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, GeoLocationToDevice, long> opt)
            {
                opt.MapFrom<long>(src => src.Id);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapDeviceIdFromDeviceEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, GeoLocationToDevice, long> opt)
            {
                opt.MapFrom<long>(src => src.DeviceId);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapGeoLocIdFromDeviceEntity(IMemberConfigurationExpression<Infastructure.Repositories.Ef.SQLite.GeoLocationToDevice, GeoLocationToDevice, long> opt)
            {
                opt.MapFrom<long>(src => src.GeoLocId);
            }

            /// <summary>
            /// Report schedule view to its SQLite entity, in one direction only: an Ignore callback
            /// for members of any type, then the Id and three string members.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void IgnoreReportScheduleMember(IMemberConfigurationExpression<ReportSheduleView, Infastructure.Repositories.Ef.SQLite.ReportShedule, object> opt)
            {
                opt.Ignore();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapIdFromReportScheduleView(IMemberConfigurationExpression<ReportSheduleView, Infastructure.Repositories.Ef.SQLite.ReportShedule, long> opt)
            {
                opt.MapFrom<long>(src => src.Id);
            }

            /// <summary>
            /// Strings are passed through as they are, so a null ReportType, UserLoginName or
            /// UserGroupName in the view reaches the entity as null. MapFrom here applies no
            /// trimming or default value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapReportTypeFromReportScheduleView(IMemberConfigurationExpression<ReportSheduleView, Infastructure.Repositories.Ef.SQLite.ReportShedule, string> opt)
            {
                opt.MapFrom<string>(src => src.ReportType);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapUserLoginNameFromReportScheduleView(IMemberConfigurationExpression<ReportSheduleView, Infastructure.Repositories.Ef.SQLite.ReportShedule, string> opt)
            {
                opt.MapFrom<string>(src => src.UserLoginName);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void MapUserGroupNameFromReportScheduleView(IMemberConfigurationExpression<ReportSheduleView, Infastructure.Repositories.Ef.SQLite.ReportShedule, string> opt)
            {
                opt.MapFrom<string>(src => src.UserGroupName);
            }
        }
    }
}
