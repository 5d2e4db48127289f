/*
 * Holds one user's data: identity and contact fields, a photo as raw bytes, an optional status,
 * timestamps, five spare string and five spare nullable long fields, and references to the owning
 * customer and to related event-log, location, identification, schedule, device and group records.
 * The constructor fills every collection property with an empty HashSet, so a new user can take
 * related records without null checks.
 */
using System;
using System.Collections.Generic;
namespace NCheck.Infastructure.Repositories.Ef.SqlServer
{
    public class UserSqlServer
    {
        public UserSqlServer()
        {
            // Each collection starts empty rather than null; the setters still allow replacing
            // one, including with null.
            this.EventLogSqlServers = new HashSet<EventLogSqlServer>();
            this.GeoLocationToUserSqlServers = new HashSet<GeoLocationToUserSqlServer>();
            this.IdentificationRecordSqlServers = new HashSet<IdentificationRecordSqlServer>();
            this.ScheduleItemSqlServers = new HashSet<ScheduleItemSqlServer>();
            this.UserToDeviceSqlServers = new HashSet<UserToDeviceSqlServer>();
            this.UserToUserGroupSqlServers = new HashSet<UserToUserGroupSqlServer>();
        }
    
        public long CustomerId { get; set; }
        public long UserId { get; set; }
        public string SystemId { get; set; }
        public string LoginName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public byte[] Photo { get; set; }
        /// <summary>
        /// Nullable, so a user may have no status at all; no meaning for its values is defined
        /// here.
        /// </summary>
        public Nullable<long> Status { get; set; }
        public System.DateTime CreatedDate { get; set; }
        /// <summary>
        /// Stays null until set, while CreatedDate is a non-nullable DateTime that is
        /// DateTime.MinValue if never assigned.
        /// </summary>
        public Nullable<System.DateTime> ModifiedDate { get; set; }
        public string StringField1 { get; set; }
        public string StringField2 { get; set; }
        public string StringField3 { get; set; }
        public string StringField4 { get; set; }
        public string StringField5 { get; set; }
        public Nullable<long> LongField1 { get; set; }
        public Nullable<long> LongField2 { get; set; }
        public Nullable<long> LongField3 { get; set; }
        public Nullable<long> LongField4 { get; set; }
        public Nullable<long> LongField5 { get; set; }
        public Nullable<bool> DisablePassword { get; set; }
        /// <summary>
        /// Not set by the constructor, so it is null until assigned; nothing here keeps it in step
        /// with CustomerId.
        /// </summary>
        public virtual CustomerSqlServer CustomerSqlServer { get; set; }
        public virtual ICollection<EventLogSqlServer> EventLogSqlServers { get; set; }
        public virtual ICollection<GeoLocationToUserSqlServer> GeoLocationToUserSqlServers { get; set; }
        public virtual ICollection<IdentificationRecordSqlServer> IdentificationRecordSqlServers { get; set; }
        public virtual ICollection<ScheduleItemSqlServer> ScheduleItemSqlServers { get; set; }
        public virtual ICollection<UserToDeviceSqlServer> UserToDeviceSqlServers { get; set; }
        public virtual ICollection<UserToUserGroupSqlServer> UserToUserGroupSqlServers { get; set; }
    }

}
