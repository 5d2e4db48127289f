/*
 * Holds a user, a UserGroupRoleBasedLoginStatusCode and a UserGroupRole as a data contract. The
 * status is set to Error at construction, so an object reads as failed until a caller sets it
 * otherwise.
 */
namespace NCheck.Core.Model
{
    [System.Runtime.Serialization.DataContractAttribute(Namespace="NCheck.Core.Model")]
    public class UserGroupRoleBasedLoginEventData
    {
        /// <summary>
        /// The constructor leaves UserData and Role at their type defaults, so either may be unset
        /// even after Status has changed.
        /// </summary>
        private User userData;
        private UserGroupRoleBasedLoginStatusCode status;
        private UserGroupRole role;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UserGroupRoleBasedLoginEventData()
        {
            // Only Status gets a start value. The System.Runtime.Serialization data contract
            // serializers skip this constructor, so a received object without a Status member
            // holds the enum's value 0 rather than Error.
            this.Status = UserGroupRoleBasedLoginStatusCode.Error;
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public User UserData
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.userData;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.userData = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserGroupRoleBasedLoginStatusCode Status
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.status;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.status = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public UserGroupRole Role
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            get
            {
                return this.role;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
            set
            {
                this.role = value;
            }
        }
    }
}
