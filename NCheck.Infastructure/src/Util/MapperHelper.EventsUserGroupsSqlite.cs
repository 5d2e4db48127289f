/*
 * Registers AutoMapper's static mappings between the SQLite Entity Framework rows and the core
 * model, in both directions, for events and user groups. All four maps are created in one static
 * constructor, so they exist only after MapperHelper is first touched, and code that calls
 * Mapper.Map for these types relies on that having happened. Reading maps copy stored columns into
 * model objects. Writing maps copy model values back into rows and treat Customerwiseid
 * separately.
 */
using AutoMapper;
using Domain=Module.Utility;
using NCheck.Infastructure.Repositories.Ef.SQLite;
using Core=NCheck.Core.Model;
using DomainStock = NCheck.Core.Model;
using System.Resources;
using System.Reflection;
using NCheck.Infastructure.Resources;
using Module.Utility.RuleEngine;
using NCheck.Core.Infastructure;
using NCheck.Core.Model;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        /// <summary>
        /// C# allows only one static constructor per class, even across partial files, so this is
        /// the single place where MapperHelper's setup runs. The runtime runs it once, before the
        /// first access to any static member of MapperHelper, and every map below depends on that
        /// first access.
        /// </summary>
        static MapperHelper()
        {
            // Reset clears the whole static AutoMapper configuration, so any map created earlier
            // elsewhere is thrown away. It has to come before the CreateMap calls below; if it ran
            // after them, it would wipe these maps as well.
            Mapper.Reset();
            // Reading an event: each listed column is copied one to one.
            // ForAllOtherMembers(Ignore) leaves every unlisted member of the model Event at its
            // default value instead of letting AutoMapper match it by name. A member added to both
            // types must therefore be listed here, or it will silently stay unset after a load.
            AutoMapper.Mapper.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.Event, NCheck.Core.Model.Event>()
               .ForMember(opt => opt.EventId, opt => opt.MapFrom(r => r.EventId))
               .ForMember(opt => opt.Occurrence, opt => opt.MapFrom(r => r.Occurrence))
               .ForMember(opt => opt.SystemId, opt => opt.MapFrom(r => r.SystemId))
               .ForMember(opt => opt.Description, opt => opt.MapFrom(r => r.Description))
               .ForMember(opt => opt.StartTime, opt => opt.MapFrom(r => r.StartTime))
               .ForMember(opt => opt.EndTime, opt => opt.MapFrom(r => r.EndTime))
               .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(r => r.CreatedDate))
               .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(r => r.ModifiedDate))
               .ForMember(opt => opt.LongField1, opt => opt.MapFrom(r => r.LongField1))
               .ForMember(opt => opt.LongField2, opt => opt.MapFrom(r => r.LongField2))
               .ForMember(opt => opt.LongField3, opt => opt.MapFrom(r => r.LongField3))
               .ForMember(opt => opt.LongField4, opt => opt.MapFrom(r => r.LongField4))
               .ForMember(opt => opt.LongField5, opt => opt.MapFrom(r => r.LongField5))
               .ForMember(opt => opt.StringField1, opt => opt.MapFrom(r => r.StringField1))
               .ForMember(opt => opt.StringField2, opt => opt.MapFrom(r => r.StringField2))
               .ForMember(opt => opt.StringField3, opt => opt.MapFrom(r => r.StringField3))
               .ForMember(opt => opt.StringField4, opt => opt.MapFrom(r => r.StringField4))
               .ForMember(opt => opt.StringField5, opt => opt.MapFrom(r => r.StringField5))
               .ForAllOtherMembers(opt => opt.Ignore());
            // Writing an event: Occurrence is cast to long before it is assigned to the row.
            // Customerwiseid is not copied from the model; CustomerwiseIdResolver computes it. The
            // remaining listed members are copied as they are, and ForAllOtherMembers(Ignore)
            // keeps every unlisted row member out of the mapping, so a new column must be added
            // here or it will not be written.
            AutoMapper.Mapper.CreateMap<NCheck.Core.Model.Event, NCheck.Infastructure.Repositories.Ef.SQLite.Event>()
                .ForMember(opt => opt.EventId, opt => opt.MapFrom(r => r.EventId))
                .ForMember(opt => opt.Occurrence, opt => opt.MapFrom(r => (long)r.Occurrence))
                .ForMember(opt => opt.SystemId, opt => opt.MapFrom(r => r.SystemId))
                .ForMember(opt => opt.Customerwiseid, opt => opt.ResolveUsing<CustomerwiseIdResolver>())
                .ForMember(opt => opt.Description, opt => opt.MapFrom(r => r.Description))
                .ForMember(opt => opt.StartTime, opt => opt.MapFrom(r => r.StartTime))
                .ForMember(opt => opt.EndTime, opt => opt.MapFrom(r => r.EndTime))
                .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(r => r.CreatedDate))
                .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(r => r.ModifiedDate))
                .ForMember(opt => opt.LongField1, opt => opt.MapFrom(r => r.LongField1))
                .ForMember(opt => opt.LongField2, opt => opt.MapFrom(r => r.LongField2))
                .ForMember(opt => opt.LongField3, opt => opt.MapFrom(r => r.LongField3))
                .ForMember(opt => opt.LongField4, opt => opt.MapFrom(r => r.LongField4))
                .ForMember(opt => opt.LongField5, opt => opt.MapFrom(r => r.LongField5))
                .ForMember(opt => opt.StringField1, opt => opt.MapFrom(r => r.StringField1))
                .ForMember(opt => opt.StringField2, opt => opt.MapFrom(r => r.StringField2))
                .ForMember(opt => opt.StringField3, opt => opt.MapFrom(r => r.StringField3))
                .ForMember(opt => opt.StringField4, opt => opt.MapFrom(r => r.StringField4))
                .ForMember(opt => opt.StringField5, opt => opt.MapFrom(r => r.StringField5))
                .ForAllOtherMembers(opt => opt.Ignore());

            // Loading a user group. UserGroupId is copied
            // from the row. This map has no ForAllOtherMembers(Ignore), so unlisted members fall
            // back to AutoMapper's name matching and would be reported by configuration
            // validation.
            AutoMapper.Mapper.CreateMap<NCheck.Infastructure.Repositories.Ef.SQLite.UserGroup, NCheck.Core.Model.UserGroup>()
                .ForMember(opt => opt.UserGroupId, opt => opt.MapFrom(r => r.UserGroupId))
                .ForMember(opt => opt.Description, opt => opt.MapFrom(r => r.Description))
                .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(r => r.CreatedDate))
                .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(r => r.ModifiedDate))
                .ForMember(opt => opt.StringField1, opt => opt.MapFrom(r => r.StringField1))
                .ForMember(opt => opt.StringField2, opt => opt.MapFrom(r => r.StringField2))
                .ForMember(opt => opt.StringField3, opt => opt.MapFrom(r => r.StringField3))
                .ForMember(opt => opt.StringField4, opt => opt.MapFrom(r => r.StringField4))
                .ForMember(opt => opt.StringField5, opt => opt.MapFrom(r => r.StringField5))
                .ForMember(opt => opt.IntField1, opt => opt.MapFrom(r => r.IntField1))
                .ForMember(opt => opt.IntField2, opt => opt.MapFrom(r => r.IntField2))
                .ForMember(opt => opt.IntField3, opt => opt.MapFrom(r => r.IntField3))
                .ForMember(opt => opt.IntField4, opt => opt.MapFrom(r => r.IntField4))
                .ForMember(opt => opt.IntField5, opt => opt.MapFrom(r => r.IntField5))
                .ForMember(opt => opt.LongField1, opt => opt.MapFrom(r => r.LongField1))
                .ForMember(opt => opt.LongField2, opt => opt.MapFrom(r => r.LongField2))
                .ForMember(opt => opt.LongField3, opt => opt.MapFrom(r => r.LongField3))
                .ForMember(opt => opt.LongField4, opt => opt.MapFrom(r => r.LongField4 ?? -1))
                .ForMember(opt => opt.LongField5, opt => opt.MapFrom(r => r.LongField5 ?? -1))
                .ForMember(opt => opt.DoubleField1, opt => opt.MapFrom(r => r.DoubleField1))
                .ForMember(opt => opt.DoubleField2, opt => opt.MapFrom(r => r.DoubleField2))
                .ForMember(opt => opt.DoubleField3, opt => opt.MapFrom(r => r.DoubleField3))
                .ForMember(opt => opt.DoubleField4, opt => opt.MapFrom(r => r.DoubleField4))
                .ForMember(opt => opt.DoubleField5, opt => opt.MapFrom(r => r.DoubleField5))
               ;
            // Writing a user group: Customerwiseid is ignored, so the mapping never sets it on the
            // row. A row created fresh by Map keeps its default, and mapping onto an existing row
            // leaves its value as it was. LongField4 and LongField5 are copied as they are, so -1
            // is not turned back into null. For example, a row loaded with LongField4 null reads
            // as -1 and is written back as -1, not null. Like the reading map, this one has no
            // ForAllOtherMembers(Ignore), so unlisted row members fall back to AutoMapper's name
            // matching.
            AutoMapper.Mapper.CreateMap<NCheck.Core.Model.UserGroup, NCheck.Infastructure.Repositories.Ef.SQLite.UserGroup>()
                .ForMember(opt => opt.UserGroupId, opt => opt.MapFrom(r => r.UserGroupId))
                .ForMember(opt => opt.Customerwiseid, opt => opt.Ignore())
                .ForMember(opt => opt.Description, opt => opt.MapFrom(r => r.Description))
                .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(r => r.CreatedDate))
                .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(r => r.ModifiedDate))
                .ForMember(opt => opt.StringField1, opt => opt.MapFrom(r => r.StringField1))
                .ForMember(opt => opt.StringField2, opt => opt.MapFrom(r => r.StringField2))
                .ForMember(opt => opt.StringField3, opt => opt.MapFrom(r => r.StringField3))
                .ForMember(opt => opt.StringField4, opt => opt.MapFrom(r => r.StringField4))
                .ForMember(opt => opt.StringField5, opt => opt.MapFrom(r => r.StringField5))
                .ForMember(opt => opt.IntField1, opt => opt.MapFrom(r => r.IntField1))
                .ForMember(opt => opt.IntField2, opt => opt.MapFrom(r => r.IntField2))
                .ForMember(opt => opt.IntField3, opt => opt.MapFrom(r => r.IntField3))
                .ForMember(opt => opt.IntField4, opt => opt.MapFrom(r => r.IntField4))
                .ForMember(opt => opt.IntField5, opt => opt.MapFrom(r => r.IntField5))
                .ForMember(opt => opt.LongField1, opt => opt.MapFrom(r => r.LongField1))
                .ForMember(opt => opt.LongField2, opt => opt.MapFrom(r => r.LongField2))
                .ForMember(opt => opt.LongField3, opt => opt.MapFrom(r => r.LongField3))
                .ForMember(opt => opt.LongField4, opt => opt.MapFrom(r => r.LongField4))
                .ForMember(opt => opt.LongField5, opt => opt.MapFrom(r => r.LongField5))
                .ForMember(opt => opt.DoubleField1, opt => opt.MapFrom(r => r.DoubleField1))
                .ForMember(opt => opt.DoubleField2, opt => opt.MapFrom(r => r.DoubleField2))
                .ForMember(opt => opt.DoubleField3, opt => opt.MapFrom(r => r.DoubleField3))
                .ForMember(opt => opt.DoubleField4, opt => opt.MapFrom(r => r.DoubleField4))
                .ForMember(opt => opt.DoubleField5, opt => opt.MapFrom(r => r.DoubleField5))
                
               ;
        }
    }
}
