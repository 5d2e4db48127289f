/*
 * Sets up two-way AutoMapper mappings between the core Device model and the SQL Server entity
 * DeviceSqlServer on the shared AutofacConfigHelper.AutoMap configuration. The first map converts
 * the domain object into the persistence entity. The second converts it back, translating numeric
 * columns into enums and filling in missing dates.
 */
using AutoMapper;
using NCheck.Core.Common;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Infastructure.Base;
using System;
using System.Web;
using System.Data.Entity;
using NCheck.Infastructure.Repositories.Ef.SqlServer.Common;
using NCheck.Infastructure.Repositories.Ef.SqlServer.Repositories;
using System.Data.Entity.ModelConfiguration;
using log4net;
using NCheck.Infastructure.Util;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// Each call registers both maps on AutofacConfigHelper.AutoMap, so it must run before
        /// anything maps a Device through that configuration.
        /// </summary>
        public static void MapConfigDevice()
        {
            // Domain-to-entity direction: the long and string fields, connection flag and
            // coordinates are listed explicitly, and other members are left to AutoMapper's usual
            // same-name matching.
            var categoryMap = AutofacConfigHelper.AutoMap.CreateMap<NCheck.Core.Model.Device, DeviceSqlServer>();
            categoryMap.ForMember(opt => opt.LongField1, opt => opt.MapFrom(src => src.LongField1));
            categoryMap.ForMember(opt => opt.LongField2, opt => opt.MapFrom(src => src.LongField2));
            categoryMap.ForMember(opt => opt.LongField3, opt => opt.MapFrom(src => src.LongField3));
            categoryMap.ForMember(opt => opt.LongField4, opt => opt.MapFrom(src => src.LongField4));
            categoryMap.ForMember(opt => opt.LongField5, opt => opt.MapFrom(src => src.LongField5));
            categoryMap.ForMember(opt => opt.StringField1, opt => opt.MapFrom(src => src.StringField1));
            categoryMap.ForMember(opt => opt.StringField2, opt => opt.MapFrom(src => src.StringField2));
            categoryMap.ForMember(opt => opt.StringField3, opt => opt.MapFrom(src => src.StringField3));
            categoryMap.ForMember(opt => opt.StringField4, opt => opt.MapFrom(src => src.StringField4));
            categoryMap.ForMember(opt => opt.StringField5, opt => opt.MapFrom(src => src.StringField5));
            categoryMap.ForMember(opt => opt.IsConnected, opt => opt.MapFrom(src => src.IsConnected));
            categoryMap.ForMember(opt => opt.Lat, opt => opt.MapFrom(src => src.Lat));
            categoryMap.ForMember(opt => opt.Lon, opt => opt.MapFrom(src => src.Lon));
            

            var categoryMap1 = AutofacConfigHelper.AutoMap.CreateMap<NCheck.Infastructure.Repositories.Ef.SqlServer.DeviceSqlServer, Device>();
            // DeviceEvents is ignored, so the collection on the resulting Device is never filled
            // from the entity.
            categoryMap1.ForMember(x => x.DeviceEvents, opt => opt.Ignore());
            categoryMap1.ForMember(opt => opt.DeviceId, opt => opt.MapFrom(src => src.DeviceId));
            categoryMap1.ForMember(opt => opt.CustomerId, opt => opt.MapFrom(src => src.CustomerId));
            categoryMap1.ForMember(opt => opt.SystemId, opt => opt.MapFrom(src => src.SystemId));
            categoryMap1.ForMember(opt => opt.DeviceCode, opt => opt.MapFrom(src => src.DeviceCode));
            // The stored number is cast straight to DeviceStatus; a value with no matching enum
            // member still converts and yields an unnamed enum value rather than an error.
            categoryMap1.ForMember(opt => opt.Status, opt => opt.MapFrom(src => (DeviceStatus)src.Status));
            categoryMap1.ForMember(opt => opt.Description, opt => opt.MapFrom(src => src.Description));
            categoryMap1.ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(src => src.CreatedDate));
            // The same plain cast is used for DeviceType, with the same behaviour for unknown
            // numbers.
            categoryMap1.ForMember(opt => opt.DeviceType, opt => opt.MapFrom(src => (DeviceType)src.DeviceType));
            // A null ModifiedDate becomes DateTime.MinValue, because the Device property takes a
            // non-null DateTime.
            categoryMap1.ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(src => (DateTime)(src.ModifiedDate ?? DateTime.MinValue)));
            categoryMap1.ForMember(opt => opt.StringField1, opt => opt.MapFrom(src => src.StringField1));
        }
    }
}
