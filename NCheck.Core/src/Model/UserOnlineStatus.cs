/*
 * Records whether one user is online and when that status was last stamped, as a data contract.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "UserOnlineStatus")]
    public class UserOnlineStatus
    {
        /// <summary>
        /// UserId of -1 means no user yet; LastModifiedDate keeps its default value.
        /// </summary>
        public UserOnlineStatus()
        {
            
            LastTimeStamp = DateTime.MinValue;
            Online = false;
            UserId = -1;
        }
        
        [DataMember]
        public bool Online { get; set; }
        [DataMember]
        public DateTime LastTimeStamp { get; set; }
        [DataMember]
        public DateTime LastModifiedDate { get; set; }
        [DataMember]
        public long UserId { get; set; }
    }
}
