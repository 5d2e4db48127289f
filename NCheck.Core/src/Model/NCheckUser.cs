/*
 * A data-contract model of a user's identity: first and last name, login, email, employee code and
 * a UserStatus value. It has no id field and no behavior.
 */
using System.Runtime.Serialization;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "NCheckUser")]
    public class NCheckUser
    {
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string LoginName { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string EmployeeCode { get; set; }
        [DataMember]
        public UserStatus Status { get; set; }
    }
}
