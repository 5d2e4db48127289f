/*
 * Registers two-way AutoMapper maps between the SQL Server entity classes and the core model
 * types, for users, event logs, event log data, device logs and error task logs. Each Config
 * method adds its maps to the single static Mapper configuration, so every method must run before
 * any Mapper.Map call that needs its maps. Most maps carry an equality comparison on the record
 * id. With it, mapping a collection onto an existing collection matches items by id instead of
 * rebuilding the collection.
 */
using AutoMapper;
using AutoMapper.EquivalencyExpression;
using NCheck.Core.Model;
using NCheck.Infastructure.Repositories.Ef.SqlServer;
using NCheck.Infastructure.Repositories.Ef.SqlServer.Identity;

namespace NCheck.Infastructure.Util
{
    /// <summary>
    /// Holds no state of its own. All configuration goes into the global static Mapper, which every
    /// caller of these methods shares.
    /// </summary>
    public static class MapperHelper
    {
        /// <summary>
        /// Sets up user maps in both directions, plus the one-way map from ApplicationUser to
        /// UserSqlServer, and then validates the whole configuration.
        /// </summary>
        public static void ConfigUser() {
            // Members are listed one by one even where the names match. Adding a property to User
            // or UserSqlServer therefore needs a line here only if its name differs between the
            // two types.
            Mapper.CreateMap<UserSqlServer, User>()
                .EqualityComparison((o, d) => o.UserId == d.UserId)
                .ForMember(x => x.UserId, opt => opt.MapFrom(y => y.UserId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.UserLevelId, opt => opt.MapFrom(y => y.UserLevelId))
                .ForMember(x => x.UserName, opt => opt.MapFrom(y => y.UserName))
                .ForMember(x => x.FullName, opt => opt.MapFrom(y => y.FullName))
                .ForMember(x => x.Password, opt => opt.MapFrom(y => y.Password))
                .ForMember(x => x.Department, opt => opt.MapFrom(y => y.Department))
                .ForMember(x => x.Office, opt => opt.MapFrom(y => y.Office))
                .ForMember(x => x.ModifyDate, opt => opt.MapFrom(y => y.ModifyDate))
                .ForMember(x => x.Note, opt => opt.MapFrom(y => y.Note));

            // Only the three id members are set explicitly. Every other UserSqlServer member is
            // filled by AutoMapper's matching of names on ApplicationUser, and validation below
            // fails for any member it cannot match.
            Mapper.CreateMap<ApplicationUser, UserSqlServer>()
                .EqualityComparison((o, d) => o.UserId == d.UserId)
                .ForMember(x => x.UserId, opt => opt.MapFrom(y => y.UserId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.UserLevelId, opt => opt.MapFrom(y => y.UserLevelId));

            // Sends users back toward storage. It lists the same members as the read map above it.
            Mapper.CreateMap<User, UserSqlServer>()
                .EqualityComparison((o, d) => o.UserId == d.UserId)
                .ForMember(x => x.UserId, opt => opt.MapFrom(y => y.UserId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.UserLevelId, opt => opt.MapFrom(y => y.UserLevelId))
                .ForMember(x => x.UserName, opt => opt.MapFrom(y => y.UserName))
                .ForMember(x => x.FullName, opt => opt.MapFrom(y => y.FullName))
                .ForMember(x => x.Password, opt => opt.MapFrom(y => y.Password))
                .ForMember(x => x.Department, opt => opt.MapFrom(y => y.Department))
                .ForMember(x => x.Office, opt => opt.MapFrom(y => y.Office))
                .ForMember(x => x.ModifyDate, opt => opt.MapFrom(y => y.ModifyDate))
                .ForMember(x => x.Note, opt => opt.MapFrom(y => y.Note));


            // The check covers every map registered so far, not only the user maps. It throws if a
            // destination member has no source and is not ignored. Among these methods, only
            // ConfigUser calls it, so maps that other Config methods register afterwards are not
            // checked by this call.
            Mapper.AssertConfigurationIsValid();
        }

        /// <summary>
        /// Sets up maps for event logs and for their attached image data.
        /// </summary>
        public static void ConfigEventLog() {
            // Reads event logs into the model, matching items by EventLogId.
            Mapper.CreateMap<EventLogSqlServer, EventLog>()
                .EqualityComparison((o, d) => o.EventLogId == d.EventLogId)
                .ForMember(x => x.EventLogId, opt => opt.MapFrom(y => y.EventLogId))
                .ForMember(x => x.UserId, opt => opt.MapFrom(y => y.UserId))
                .ForMember(x => x.DeviceId, opt => opt.MapFrom(y => y.DeviceId))
                .ForMember(x => x.CustomerId, opt => opt.MapFrom(y => y.CustomerId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.EventLogType, opt => opt.MapFrom(y => y.EventLogType))
                .ForMember(x => x.MatchingType, opt => opt.MapFrom(y => y.MatchingType))
                .ForMember(x => x.EmployeeId, opt => opt.MapFrom(y => y.EmployeeId))
                .ForMember(x => x.IndentifyStatus, opt => opt.MapFrom(y => y.IndentifyStatus))
                .ForMember(x => x.Username, opt => opt.MapFrom(y => y.Username))
                .ForMember(x => x.Password, opt => opt.MapFrom(y => y.Password))
                .ForMember(x => x.Address, opt => opt.MapFrom(y => y.Address));



            // Employee is ignored, so mapping a model onto an entity never assigns the Employee
            // object. Only the EmployeeId value is copied. This entity-bound map lists more
            // members than the read map, among them TimeSent, MessageType, Question, Answer, Retry
            // and CredentialStatus.
            Mapper.CreateMap<EventLog, EventLogSqlServer>()
                .ForMember(x => x.Employee, opt => opt.Ignore())
                .EqualityComparison((o, d) => o.EventLogId == d.EventLogId)
                .ForMember(x => x.EventLogId, opt => opt.MapFrom(y => y.EventLogId))
                .ForMember(x => x.UserId, opt => opt.MapFrom(y => y.UserId))
                .ForMember(x => x.DeviceId, opt => opt.MapFrom(y => y.DeviceId))
                .ForMember(x => x.CustomerId, opt => opt.MapFrom(y => y.CustomerId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.EventLogType, opt => opt.MapFrom(y => y.EventLogType))
                .ForMember(x => x.MatchingType, opt => opt.MapFrom(y => y.MatchingType))
                .ForMember(x => x.EmployeeId, opt => opt.MapFrom(y => y.EmployeeId))
                .ForMember(x => x.IndentifyStatus, opt => opt.MapFrom(y => y.IndentifyStatus))
                .ForMember(x => x.Username, opt => opt.MapFrom(y => y.Username))
                .ForMember(x => x.Password, opt => opt.MapFrom(y => y.Password))
                .ForMember(x => x.Address, opt => opt.MapFrom(y => y.Address))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.TimeSent, opt => opt.MapFrom(y => y.TimeSent))
                .ForMember(x => x.MessageType, opt => opt.MapFrom(y => y.MessageType))
                .ForMember(x => x.Question, opt => opt.MapFrom(y => y.Question))
                .ForMember(x => x.Answer, opt => opt.MapFrom(y => y.Answer))
                .ForMember(x => x.Retry, opt => opt.MapFrom(y => y.Retry))
                .ForMember(x => x.CredentialStatus, opt => opt.MapFrom(y => y.CredentialStatus))
                .ForMember(x => x.Note, opt => opt.MapFrom(y => y.Note));


            // Copies only the id and image. ForAllOtherMembers(Ignore) leaves every other model
            // member at its default, and it also keeps those members from failing validation.
            Mapper.CreateMap<EventLogDataSqlServer, EventLogDataModel>()
                .ForMember(x => x.EventLogId, opt => opt.MapFrom(y => y.EventLogId ?? -1))
                .ForMember(x => x.EventLogDataId, opt => opt.MapFrom(y => y.EventLogDataId))
                .ForMember(x => x.Image, opt => opt.MapFrom(y => y.Image))
                .ForAllOtherMembers(opt => opt.Ignore());

            // The EventLog navigation is ignored, so only the EventLogId key links the data row to
            // its log. There is no equality comparison in either direction, so collections of data
            // items are not merged by id.
            Mapper.CreateMap<EventLogDataModel, EventLogDataSqlServer>()
                .ForMember(x => x.EventLog, opt => opt.Ignore())
                .ForMember(x => x.EventLogId, opt => opt.MapFrom(y => y.EventLogId))
                .ForMember(x => x.EventLogDataId, opt => opt.MapFrom(y => y.EventLogDataId))
                .ForMember(x => x.Image, opt => opt.MapFrom(y => y.Image));
        }

        /// <summary>
        /// Sets up device log maps in both directions, with DeviceLogId as the match key.
        /// </summary>
        public static void ConfigDeviceLog() {
            Mapper.CreateMap<DeviceLogSqlServer, DeviceLog>()
                .EqualityComparison((o, d) => o.DeviceLogId == d.DeviceLogId)
                .ForMember(x => x.DeviceLogId, opt => opt.MapFrom(y => y.DeviceLogId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.CustomerId, opt => opt.MapFrom(y => y.CustomerId))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.DeviceId, opt => opt.MapFrom(y => y.DeviceId))
                .ForMember(x => x.Description, opt => opt.MapFrom(y => y.Description))
                .ForAllOtherMembers(opt => opt.Ignore());

            // This direction also ignores every member not listed. Any new DeviceLogSqlServer
            // property stays unset until a ForMember line is added for it.
            Mapper.CreateMap<DeviceLog, DeviceLogSqlServer>()
                .EqualityComparison((o, d) => o.DeviceLogId == d.DeviceLogId)
                .ForMember(x => x.DeviceLogId, opt => opt.MapFrom(y => y.DeviceLogId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.CustomerId, opt => opt.MapFrom(y => y.CustomerId))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.DeviceId, opt => opt.MapFrom(y => y.DeviceId))
                .ForMember(x => x.Description, opt => opt.MapFrom(y => y.Description))
                .ForAllOtherMembers(opt => opt.Ignore());
        }

        /// <summary>
        /// Sets up error task log maps in both directions, with ErrorTaskLogId as the match key.
        /// </summary>
        public static void ConfigErrorTaskLog() {

            Mapper.CreateMap<ErrorTaskLogSqlServer, ErrorTaskLog>()
                .EqualityComparison((o, d) => o.ErrorTaskLogId == d.ErrorTaskLogId)
                .ForMember(x => x.ErrorTaskLogId, opt => opt.MapFrom(y => y.ErrorTaskLogId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.Address1, opt => opt.MapFrom(y => y.Address1))
                .ForMember(x => x.Address2, opt => opt.MapFrom(y => y.Address2))
                .ForMember(x => x.WritedByte, opt => opt.MapFrom(y => y.WritedByte));

            // Unlike the read map above it, this map ignores all unlisted entity members. Extra
            // entity properties are left at their current values rather than failing validation.
            Mapper.CreateMap<ErrorTaskLog, ErrorTaskLogSqlServer>()
                .EqualityComparison((o, d) => o.ErrorTaskLogId == d.ErrorTaskLogId)
                .ForMember(x => x.ErrorTaskLogId, opt => opt.MapFrom(y => y.ErrorTaskLogId))
                .ForMember(x => x.SystemId, opt => opt.MapFrom(y => y.SystemId))
                .ForMember(x => x.TimeStamp, opt => opt.MapFrom(y => y.TimeStamp))
                .ForMember(x => x.Address1, opt => opt.MapFrom(y => y.Address1))
                .ForMember(x => x.Address2, opt => opt.MapFrom(y => y.Address2))
                .ForMember(x => x.WritedByte, opt => opt.MapFrom(y => y.WritedByte))
                .ForAllOtherMembers(opt => opt.Ignore());
        }
    }
}
