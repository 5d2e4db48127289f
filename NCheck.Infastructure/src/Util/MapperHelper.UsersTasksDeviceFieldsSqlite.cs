/*
 * Registers AutoMapper's global maps between the core model types and their SQLite entity
 * counterparts, covering users, customer-task links and customer device custom fields. Everything
 * happens in one Mapper.Initialize call inside the static constructor, so the maps exist once the
 * type is initialized, before any static member of MapperHelper is used. Maps ending in
 * ForAllOtherMembers Ignore copy only the members they list. The other maps also fill any
 * remaining same-named members by AutoMapper's name matching.
 */
using AutoMapper;
using NCheck.Core.Model;
using System;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Карта отображения типов
    /// </summary>
    public static partial class MapperHelper
    {
        /// <summary>
        /// Runs once, on first access to a MapperHelper member. Code that calls the static Mapper
        /// directly without touching MapperHelper first gets no maps from here.
        /// </summary>
        static MapperHelper()
        {
            // All maps are declared in this single lambda, which configures the static Mapper that
            // Mapper.Map calls use.
            Mapper.Initialize(cfg =>
            {
                // Toward the SQLite entity only the six profile members are copied. Pin,
                // AccessGroup and Discriminator are named as ignored, and ForAllOtherMembers
                // ignores the rest, so those stay at their defaults on a new entity, or unchanged
                // when mapping onto an existing one.
                cfg.CreateMap<User, Repositories.Ef.SQLite.User>()
                    .ForMember(o => o.UserId, b => b.MapFrom(u => u.UserId))
                    .ForMember(o => o.LoginName, b => b.MapFrom(u => u.LoginName))
                    .ForMember(o => o.FirstName, b => b.MapFrom(u => u.FirstName))
                    .ForMember(o => o.LastName, b => b.MapFrom(u => u.LastName))
                    .ForMember(o => o.EmailAddress, b => b.MapFrom(u => u.EmailAddress))
                    .ForMember(o => o.Photo, b => b.MapFrom(u => u.Photo))
                    .ForMember(o => o.Pin, opt => opt.Ignore())
                    .ForMember(o => o.AccessGroup, opt => opt.Ignore())
                    .ForMember(o => o.Discriminator, opt => opt.Ignore())
                    .ForAllOtherMembers(opt => opt.Ignore());

                // The reverse map has no ForAllOtherMembers, so besides the six listed members
                // AutoMapper also fills any other User member whose name matches an entity member.
                cfg.CreateMap<Repositories.Ef.SQLite.User, User>()
                    .ForMember(o => o.UserId, b => b.MapFrom(u => u.UserId))
                    .ForMember(o => o.LoginName, b => b.MapFrom(u => u.LoginName))
                    .ForMember(o => o.FirstName, b => b.MapFrom(u => u.FirstName))
                    .ForMember(o => o.LastName, b => b.MapFrom(u => u.LastName))
                    .ForMember(o => o.EmailAddress, b => b.MapFrom(u => u.EmailAddress))
                    .ForMember(o => o.Photo, b => b.MapFrom(u => u.Photo));

                // Only the three identifiers cross here and in the reverse map below; every other
                // target member is ignored.
                cfg.CreateMap<CustomerToTask, Repositories.Ef.SQLite.CustomerToTask>()
                    .ForMember(o => o.CustomerToTaskId, b => b.MapFrom(u => u.CustomerToTaskId))
                    .ForMember(o => o.TaskId, b => b.MapFrom(u => u.TaskId))
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForAllOtherMembers(opt => opt.Ignore());

                cfg.CreateMap<Repositories.Ef.SQLite.CustomerToTask, CustomerToTask>()
                    .ForMember(o => o.CustomerToTaskId, b => b.MapFrom(u => u.CustomerToTaskId))
                    .ForMember(o => o.TaskId, b => b.MapFrom(u => u.TaskId))
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForAllOtherMembers(opt => opt.Ignore());

                // Group custom fields map both ways by the four listed members plus name matching
                // for anything else, since neither direction ignores the remainder.
                cfg.CreateMap<Repositories.Ef.SQLite.CustomerToDeviceGroupCustom, NCheck.Core.Model.CustomerToDeviceGroupCustom>()
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForMember(o => o.FieldName, b => b.MapFrom(u => u.FieldName))
                    .ForMember(o => o.ValueType, b => b.MapFrom(u => u.ValueType))
                    .ForMember(o => o.DisplayText, b => b.MapFrom(u => u.DisplayText));

                cfg.CreateMap<NCheck.Core.Model.CustomerToDeviceGroupCustom, Repositories.Ef.SQLite.CustomerToDeviceGroupCustom>()
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForMember(o => o.FieldName, b => b.MapFrom(u => u.FieldName))
                    .ForMember(o => o.ValueType, b => b.MapFrom(u => u.ValueType))
                    .ForMember(o => o.DisplayText, b => b.MapFrom(u => u.DisplayText));


                // Toward the entity only CustomerId, FieldName, ValueType and DisplayText are
                // written; all other entity members are ignored.
                cfg.CreateMap<NCheck.Core.Model.CustomerToDeviceCustom, Repositories.Ef.SQLite.CustomerToDeviceCustom>()
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForMember(o => o.FieldName, b => b.MapFrom(u => u.FieldName))
                    .ForMember(o => o.ValueType, b => b.MapFrom(u => u.ValueType))
                    .ForMember(o => o.DisplayText, b => b.MapFrom(u => u.DisplayText))
                    .ForAllOtherMembers(opt => opt.Ignore());

                // Only these four members are read back; every other member stays at its
                // default.
                cfg.CreateMap<Repositories.Ef.SQLite.CustomerToDeviceCustom, NCheck.Core.Model.CustomerToDeviceCustom>()
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForMember(o => o.FieldName, b => b.MapFrom(u => u.FieldName))
                    .ForMember(o => o.ValueType, b => b.MapFrom(u => u.ValueType))
                    .ForMember(o => o.DisplayText, b => b.MapFrom(u => u.DisplayText))
                    .ForAllOtherMembers(opt => opt.Ignore());

                // A device-level entity can also be read as the group-level model, which resolves
                // to NCheck.Core.Model through the using directive, copying the same four fields.
                // With no ForAllOtherMembers, other same-named members are matched by convention.
                cfg.CreateMap<Repositories.Ef.SQLite.CustomerToDeviceCustom, CustomerToDeviceGroupCustom>()
                    .ForMember(o => o.CustomerId, b => b.MapFrom(u => u.CustomerId))
                    .ForMember(o => o.FieldName, b => b.MapFrom(u => u.FieldName))
                    .ForMember(o => o.ValueType, b => b.MapFrom(u => u.ValueType))
                    .ForMember(o => o.DisplayText, b => b.MapFrom(u => u.DisplayText));
            });
        }
    }
}
