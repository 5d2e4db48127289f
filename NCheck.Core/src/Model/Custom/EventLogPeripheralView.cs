/*
 * Extends EventLog with the peripheral behind an event: its id, its name, its IdentificationType
 * capability and an event description. All four values are data members, so they travel in the
 * serialized contract alongside the inherited event fields.
 */
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

namespace NCheck.Core.Model.Custom
{
    [DataContractAttribute(Namespace = "NCheck.Core.Model", Name = "EventLogPeripheralView")]
    public class EventLogPeripheralView : EventLog
    {
        [DataMemberAttribute()]
        public string PeripheralId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMemberAttribute()]
        public string PeripheralName
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get;
            [MethodImpl(MethodImplOptions.NoInlining)] 
            set;
        }

        [DataMemberAttribute()]
        public IdentificationType Capability
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        [DataMemberAttribute()]
        public string EventDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }
    }
}
