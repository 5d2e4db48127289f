/*
 * Returns a status together with an NCheckUser as one data-contract result. User starts null and
 * stays null unless it is assigned or present in the serialized payload.
 */
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model")]
    public class ManageUserResult
    {
        [DataMember]
        public ManageUserStatus Status { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public NCheckUser User { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ManageUserResult()
        {
        }
    }
}
