/*
 * Registers the AutoMapper conversions between the SQLite Entity Framework entities and the core
 * model types for customer custom-field records, for user, user group, task and location fields.
 * All maps go through the static Mapper in one Initialize call, so InitMapper has to run before
 * any Mapper.Map call on these types. User group and task records get maps in both directions.
 * User records map only from entity to model, and location records only from model to entity.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Core.Model.Enum;
using NCheck.Core.Model.Mapper;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using NCheck.Core.Util;
using System;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        public static void InitMapper()
        {
            // Everything sits in one lambda because, in AutoMapper's static API, Initialize sets
            // the whole configuration at once rather than adding to it.
            Mapper.Initialize(ctx => 
            {
                // Entity-to-model only, so a core CustomerToUserCustom cannot be mapped back to
                // its entity through this configuration.
                ctx.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.CustomerToUserCustom, NCheck.Core.Model.CustomerToUserCustom>()
                   .ForMember(opt => opt.DisplayText, m => m.MapFrom(src => src.DisplayText));

                // The CustomerToTableCustom link is ignored, so the destination keeps its default
                // for it. Each MapFrom names the same member on both sides, so those values are
                // copied one-to-one.
                ctx.CreateMap<NCheck.Core.Model.CustomerToUserGroupCustom, NCheck.Infastructure.Repositories.Ef.SQLite.CustomerToUserGroupCustom>()
                    .ForMember(opt => opt.CustomerToTableCustom, m => m.Ignore())
                    .ForMember(opt => opt.CustomerId, m => m.MapFrom(src => src.CustomerId))
                    .ForMember(opt => opt.FieldName, m => m.MapFrom(src => src.FieldName))
                    .ForMember(opt => opt.ValueType, m => m.MapFrom(src => src.ValueType))
                    .ForMember(opt => opt.DisplayText, m => m.MapFrom(src => src.DisplayText));

                // This mirrors the model-to-entity map above. CustomerToTableCustom is again
                // ignored, so a model read from the database does not get that link filled in by
                // the mapper.
                ctx.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.CustomerToUserGroupCustom, NCheck.Core.Model.CustomerToUserGroupCustom>()
                    .ForMember(opt => opt.CustomerToTableCustom, m => m.Ignore())
                    .ForMember(opt => opt.CustomerId, m => m.MapFrom(src => src.CustomerId))
                    .ForMember(opt => opt.FieldName, m => m.MapFrom(src => src.FieldName))
                    .ForMember(opt => opt.ValueType, m => m.MapFrom(src => src.ValueType))
                    .ForMember(opt => opt.DisplayText, m => m.MapFrom(src => src.DisplayText));

                // Set up the same way as the user group maps: the table link is ignored and the
                // four custom-field values are copied straight across.
                ctx.CreateMap<NCheck.Core.Model.CustomerToTaskCustom, NCheck.Infastructure.Repositories.Ef.SQLite.CustomerToTaskCustom>()
                    .ForMember(opt => opt.CustomerToTableCustom, m => m.Ignore())
                    .ForMember(opt => opt.CustomerId, m => m.MapFrom(src => src.CustomerId))
                    .ForMember(opt => opt.FieldName, m => m.MapFrom(src => src.FieldName))
                    .ForMember(opt => opt.ValueType, m => m.MapFrom(src => src.ValueType))
                    .ForMember(opt => opt.DisplayText, m => m.MapFrom(src => src.DisplayText));

                // This is the reverse of the task map above, with the same ignored link and the
                // same copied members.
                ctx.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.CustomerToTaskCustom, NCheck.Core.Model.CustomerToTaskCustom>()
                    .ForMember(opt => opt.CustomerToTableCustom, m => m.Ignore())
                    .ForMember(opt => opt.CustomerId, m => m.MapFrom(src => src.CustomerId))
                    .ForMember(opt => opt.FieldName, m => m.MapFrom(src => src.FieldName))
                    .ForMember(opt => opt.ValueType, m => m.MapFrom(src => src.ValueType))
                    .ForMember(opt => opt.DisplayText, m => m.MapFrom(src => src.DisplayText));

                // Only model-to-entity is registered here, and DisplayText has no explicit rule.
                // CustomerToTableCustom is ignored, as in the other maps.
                ctx.CreateMap<NCheck.Core.Model.CustomerToLocationCustom, NCheck.Infastructure.Repositories.Ef.SQLite.CustomerToLocationCustom>()
                    .ForMember(opt => opt.CustomerToTableCustom, m => m.Ignore())
                    .ForMember(opt => opt.CustomerId, m => m.MapFrom(src => src.CustomerId))
                    .ForMember(opt => opt.FieldName, m => m.MapFrom(src => src.FieldName))
                    .ForMember(opt => opt.ValueType, m => m.MapFrom(src => src.ValueType));
            });
        }
    }
}
