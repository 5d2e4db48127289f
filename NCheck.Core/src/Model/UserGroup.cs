/*
 * Describes a customer's user group with its role, audit dates and five spare string and long
 * slots, as a data contract. The copy constructor builds a new instance by assigning each of the
 * seventeen properties declared here one by one, so any property added later is left at its
 * default in copies unless it is also added to that list. The single-id constructor sets only
 * UserGroupId and leaves every other member at its default.
 */
using System;
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "UserGroup")]
    public class UserGroup : NCheckCustomerwiseEntity
    {
        public UserGroup()
        {
           
        }
        
        public UserGroup(long id)
        {
            
            UserGroupId = id;
        }
        
        /// <summary>
        /// Throws NullReferenceException when other is null, since it reads other's members
        /// straight away.
        /// </summary>
        public UserGroup(UserGroup other)
        {
           
            UserGroupId = other.UserGroupId;
            Name = other.Name;
            Description = other.Description;
            Role = other.Role;
            CustomerId = other.CustomerId;
            CreatedDate = other.CreatedDate;
            ModifiedDate = other.ModifiedDate;
            StringField1 = other.StringField1;
            StringField2 = other.StringField2;
            StringField3 = other.StringField3;
            StringField4 = other.StringField4;
            StringField5 = other.StringField5;
            LongField1 = other.LongField1;
            LongField2 = other.LongField2;
            LongField3 = other.LongField3;
            LongField4 = other.LongField4;
            LongField5 = other.LongField5;
        }
        
        [DataMember]
        public long UserGroupId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public UserGroupRole Role { get; set; }
        [DataMember]
        public long CustomerId { get; set; }
        [DataMember]
        public DateTime CreatedDate { get; set; }
        [DataMember]
        public DateTime ModifiedDate { get; set; }
        /// <summary>
        /// These numbered slots carry no fixed meaning in this class; they are only stored,
        /// serialized and copied.
        /// </summary>
        [DataMember]
        public string StringField1 { get; set; }
        [DataMember]
        public string StringField2 { get; set; }
        [DataMember]
        public string StringField3 { get; set; }
        [DataMember]
        public string StringField4 { get; set; }
        [DataMember]
        public string StringField5 { get; set; }
        [DataMember]
        public long LongField1 { get; set; }
        [DataMember]
        public long LongField2 { get; set; }
        [DataMember]
        public long LongField3 { get; set; }
        [DataMember]
        public long LongField4 { get; set; }
        [DataMember]
        public long LongField5 { get; set; }
    }
}
