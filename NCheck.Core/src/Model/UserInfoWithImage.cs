/*
 * Bundles a user's identity, photo and online state for serialization as a single data contract.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "UserInfoWithImage")]
    public class UserInfoWithImage
    {
        /// <summary>
        /// A null Photo means no image, and DateTime.MinValue marks a timestamp that has never been
        /// set.
        /// </summary>
        public UserInfoWithImage()
        {
            
            IsOnline = false;
            Photo = null;
            LastTimeStamp = DateTime.MinValue;
        }
        
        [DataMember]
        public long UserId { get; set; }
        [DataMember]
        public string LoginName { get; set; }
        [DataMember]
        public byte[] Photo { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public DateTime LastTimeStamp { get; set; }
        [DataMember]
        public bool IsOnline { get; set; }
    }
}
