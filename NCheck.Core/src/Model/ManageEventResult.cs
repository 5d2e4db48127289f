/*
 * Wraps a status and a list of events into one data-contract result. The constructor starts the
 * list empty, but deserialization skips constructors, so a payload without Events leaves it null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model
{
    [DataContract(Namespace = "NCheck.Core.Model")]
    public class ManageEventResult
    {
        [DataMember]
        public ManageEventStatus Status { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [DataMember]
        public List<NCheckEvent> Events { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ManageEventResult()
        {
            Events = new List<NCheckEvent>();
        }
    }
}
