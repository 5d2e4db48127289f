/*
 * Registers AutoMapper mappings in the static global Mapper between core model types and their SQL
 * Server entity types, covering users, customer-task links and customer device custom fields.
 * LoadAutoMapper has to run before any Mapper.Map call on these type pairs, because the maps exist
 * only once it has run. User maps in one direction only, while the task-link and device-field
 * types map both ways.
 */
using AutoMapper;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;

namespace NCheck.Infastructure.Util
{
    public static class MapperHelper
    {
        public static void LoadAutoMapper()
        {

            // Password is ignored, so it is never copied from the User onto the entity. Status is
            // cast to long before it is assigned. Author, Note, ParentId and LastVisitDate are
            // only marked as deliberately unused source members.
            Mapper.CreateMap<User, UserSqlServer>().ForMember(c => c.UserId, c => c.MapFrom(c2 => c2.UserId)).ForMember(c => c.LoginName, c => c.MapFrom(c2 => c2.LoginName)).
                ForMember(c => c.FirstName, c => c.MapFrom(c2 => c2.FirstName)).
                ForMember(c => c.LastName, c => c.MapFrom(c2 => c2.LastName)).
                ForMember(c => c.EmailAddress, c => c.MapFrom(c2 => c2.EmailAddress)).
                ForMember(c => c.Photo, c => c.MapFrom(c2 => c2.Photo)).
                ForMember(c => c.Status, c => c.MapFrom(c2 => (long)c2.Status)).
                ForMember(c => c.CreatedDate, c => c.MapFrom(c2 => c2.CreatedDate)).
                ForMember(c => c.ModifiedDate, c => c.MapFrom(c2 => c2.ModifiedDate)).
                ForMember(c => c.CustomerId, c => c.MapFrom(c2 => c2.CustomerId)).
                ForMember(c => c.Password,opt=>opt.Ignore()).
                ForSourceMember(c => c.Author, c => c.Ignore()).
                ForSourceMember(c => c.Note, c => c.Ignore()).
                ForSourceMember(c => c.ParentId, c => c.Ignore()).
                ForSourceMember(c => c.LastVisitDate, c => c.Ignore());
                
              // Customer is skipped in both directions, so only the three ids are copied and no
              // related Customer object is carried across.
              Mapper.CreateMap<CustomerToTask, CustomerToTaskSqlServer>().ForMember(c => c.CustomerToTaskId, c => c.MapFrom(c2 => c2.CustomerToTaskId)).ForMember(c => c.TaskId, c => c.MapFrom(c2 => c2.TaskId)).ForMember(c => c.CustomerId, c => c.MapFrom(c2 => c2.CustomerId)).
                    ForSourceMember(c => c.Customer, c => c.Ignore());
              Mapper.CreateMap<CustomerToTaskSqlServer, CustomerToTask>().ForMember(c => c.CustomerToTaskId, c => c.MapFrom(c2 => c2.CustomerToTaskId)).ForMember(c => c.TaskId, c => c.MapFrom(c2 => c2.TaskId)).ForMember(c => c.CustomerId, c => c.MapFrom(c2 => c2.CustomerId)).ForMember(c=>c.Customer,c=>c.Ignore());

              Mapper.CreateMap<CustomerToDeviceCustom, CustomerToDeviceCustomSqlServer>().ForMember(c => c.CustomerId, c => c.MapFrom(c2 => c2.CustomerId)).
                  ForMember(c => c.FieldName, c => c.MapFrom(c2 => c2.FieldName)).
                  ForMember(c => c.ValueType, c => c.MapFrom(c2 => c2.ValueType)).
                  ForMember(c => c.DisplayText, c => c.MapFrom(c2 => c2.DisplayText)).
                  ForMember(c => c.Value, c => c.MapFrom(c2 => c2.Value)).ForSourceMember(c=>c.Data,c=>c.Ignore()).ForSourceMember(c=>c.Customer,c=>c.Ignore()).ForSourceMember(c=>c.Type,c=>c.Ignore());

              // Apart from Customer, every member in this reverse map is filled by AutoMapper's
              // same-name convention.
              Mapper.CreateMap<CustomerToDeviceCustomSqlServer, CustomerToDeviceCustom>().ForMember(c => c.Customer, c => c.Ignore());
                  
              // Turns an entity row into the group variant. Value and Customer are marked as
              // unused source members, so they are not carried over.
              Mapper.CreateMap<CustomerToDeviceCustomSqlServer, CustomerToDeviceGroupCustom>().ForMember(c => c.CustomerId, c => c.MapFrom(c2 => c2.CustomerId)).
                  ForMember(c => c.FieldName, c => c.MapFrom(c2 => c2.FieldName)).
                  ForMember(c => c.ValueType, c => c.MapFrom(c2 => c2.ValueType)).
                  ForMember(c => c.DisplayText, c => c.MapFrom(c2 => c2.DisplayText)).ForSourceMember(c=>c.Value,c=>c.Ignore()).ForSourceMember(c=>c.Customer,c=>c.Ignore());
              
           }
    }
}
