/*
 * Builds an AutoMapper mapper that copies customer custom-field definitions for events, device
 * groups and devices between the core model types and their SQL Server counterparts, in both
 * directions. Each of the six maps leaves the Customer member out and names CustomerId, FieldName,
 * ValueType and DisplayText explicitly. GetMapper creates a new configuration and mapper on every
 * call and keeps no state, so callers that map often may want to hold on to the result.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Returns a mapper that only knows the six maps declared below; mapping any other type
        /// pair with it fails at run time.
        /// </summary>
        public static IMapper GetMapper()
        {
            var config = new MapperConfiguration(cfg =>
            {
                // Customer is ignored, so the mapped destination's Customer keeps its default
                // instead of receiving a copy of the source's related customer. Members not named
                // here are still paired by AutoMapper's same-name convention.
                cfg.CreateMap<CustomerToEventCustom, CustomerToEventCustomSqlServer>()
                    .ForMember("Customer", opt => opt.Ignore())
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(u => u.CustomerId))
                    .ForMember(opt => opt.FieldName, opt => opt.MapFrom(u => u.FieldName))
                    .ForMember(opt => opt.ValueType, opt => opt.MapFrom(u => u.ValueType))
                    .ForMember(opt => opt.DisplayText, opt => opt.MapFrom(u => u.DisplayText));
                // Reverse map for reading event fields back, with the same member rules, so a
                // round trip keeps the four listed values.
                cfg.CreateMap<CustomerToEventCustomSqlServer, CustomerToEventCustom>()
                    .ForMember("Customer", opt => opt.Ignore())
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(u => u.CustomerId))
                    .ForMember(opt => opt.FieldName, opt => opt.MapFrom(u => u.FieldName))
                    .ForMember(opt => opt.ValueType, opt => opt.MapFrom(u => u.ValueType))
                    .ForMember(opt => opt.DisplayText, opt => opt.MapFrom(u => u.DisplayText));

                // Device-group fields follow exactly the same pattern.
                cfg.CreateMap<CustomerToDeviceGroupCustom, CustomerToDeviceGroupCustomSqlServer>()
                    .ForMember("Customer", opt => opt.Ignore())
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(u => u.CustomerId))
                    .ForMember(opt => opt.FieldName, opt => opt.MapFrom(u => u.FieldName))
                    .ForMember(opt => opt.ValueType, opt => opt.MapFrom(u => u.ValueType))
                    .ForMember(opt => opt.DisplayText, opt => opt.MapFrom(u => u.DisplayText));
                cfg.CreateMap<CustomerToDeviceGroupCustomSqlServer, CustomerToDeviceGroupCustom>()
                    .ForMember("Customer", opt => opt.Ignore())
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(u => u.CustomerId))
                    .ForMember(opt => opt.FieldName, opt => opt.MapFrom(u => u.FieldName))
                    .ForMember(opt => opt.ValueType, opt => opt.MapFrom(u => u.ValueType))
                    .ForMember(opt => opt.DisplayText, opt => opt.MapFrom(u => u.DisplayText));

                // Device fields likewise; a new custom-field type needs its own pair of maps here.
                cfg.CreateMap<CustomerToDeviceCustom, CustomerToDeviceCustomSqlServer>()
                    .ForMember("Customer", opt => opt.Ignore())
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(u => u.CustomerId))
                    .ForMember(opt => opt.FieldName, opt => opt.MapFrom(u => u.FieldName))
                    .ForMember(opt => opt.ValueType, opt => opt.MapFrom(u => u.ValueType))
                    .ForMember(opt => opt.DisplayText, opt => opt.MapFrom(u => u.DisplayText));
                cfg.CreateMap<CustomerToDeviceCustomSqlServer, CustomerToDeviceCustom>()
                    .ForMember("Customer", opt => opt.Ignore())
                    .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(u => u.CustomerId))
                    .ForMember(opt => opt.FieldName, opt => opt.MapFrom(u => u.FieldName))
                    .ForMember(opt => opt.ValueType, opt => opt.MapFrom(u => u.ValueType))
                    .ForMember(opt => opt.DisplayText, opt => opt.MapFrom(u => u.DisplayText));
            });
            // The configuration is never validated, so unmapped destination members raise no error
            // at this point.
            IMapper mapper = config.CreateMapper();
            return mapper;
        }
    }
}
