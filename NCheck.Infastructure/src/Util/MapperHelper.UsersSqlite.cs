/*
 * Registers AutoMapper's two-way mapping between the domain User and the SQLite entity User on the
 * static Mapper, as part of MapperHelper's shared setup. Both maps have to be registered before
 * Mapper.Map is called for these types. The main conversion is Status, which the entity stores as
 * a long and the domain model holds as a UserStatus enum.
 */
using AutoMapper;

namespace NCheck.Infastructure.Util
{
    public static partial class MapperHelper
    {
        #region User Mapping

        /// <summary>
        /// Initilaize User Mapping Configurations
        /// </summary>
        private static void InitilaizeUserMappingConfigurations() {
             // Status is cast explicitly because an enum is not assigned to a long member by name
             // alone; an enum value whose number is 2 is stored as 2L. Members not listed here
             // still map by AutoMapper's same-name convention.
             Mapper.CreateMap<Core.Model.User, Repositories.Ef.SQLite.User>()
                .ForMember(opt => opt.Status, opt => opt.MapFrom(p => (long)p.Status))
                .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(p => p.CreatedDate))
                .ForMember(opt => opt.ModifiedDate, opt => opt.MapFrom(p => p.ModifiedDate))
                .ForMember(opt => opt.CustomerId, opt => opt.MapFrom(p => p.CustomerId))
                .ForMember(opt => opt.DisablePassword, opt => opt.MapFrom(p => p.DisablePassword))
                .ForMember(opt => opt.StringField1, opt => opt.MapFrom(p => p.StringField1))
                .ForMember(opt => opt.StringField2, opt => opt.MapFrom(p => p.StringField2))
                .ForMember(opt => opt.StringField3, opt => opt.MapFrom(p => p.StringField3))
                .ForMember(opt => opt.StringField4, opt => opt.MapFrom(p => p.StringField4))
                .ForMember(opt => opt.StringField5, opt => opt.MapFrom(p => p.StringField5))
                .ForMember(opt => opt.LongField1, opt => opt.MapFrom(p => p.LongField1))
                .ForMember(opt => opt.LongField2, opt => opt.MapFrom(p => p.LongField2))
                .ForMember(opt => opt.LongField3, opt => opt.MapFrom(p => p.LongField3))
                .ForMember(opt => opt.LongField4, opt => opt.MapFrom(p => p.LongField4))
                .ForMember(opt => opt.LongField5, opt => opt.MapFrom(p => p.LongField5));
                

                // Ignoring OperatorList leaves it as the new User's default and keeps
                // configuration validation from reporting it unmapped. Casting back to UserStatus
                // does not check the number, so a stored 99 becomes an undefined enum value rather
                // than an error.
                Mapper.CreateMap<Repositories.Ef.SQLite.User, Core.Model.User>()
                .ForMember(opt => opt.OperatorList, opt => opt.Ignore())
                .ForMember(opt => opt.UserId, opt => opt.MapFrom(p => p.UserId))
                .ForMember(opt => opt.LoginName, opt => opt.MapFrom(p => p.LoginName))
                .ForMember(opt => opt.FirstName, opt => opt.MapFrom(p => p.FirstName))
                .ForMember(opt => opt.LastName, opt => opt.MapFrom(p => p.LastName))
                .ForMember(opt => opt.Email, opt => opt.MapFrom(p => p.Email))
                .ForMember(opt => opt.Photo, opt => opt.MapFrom(p => p.Photo))
                .ForMember(opt => opt.Status, opt => opt.MapFrom(p => (Core.Model.UserStatus)p.Status))
                .ForMember(opt => opt.CreatedDate, opt => opt.MapFrom(p => p.CreatedDate));
            }
        #endregion
    }
}
