/*
 * Links one customer to one event by id, with its own row id, as a data contract. Only the three
 * DataMember properties are serialized, and a new instance holds 0 in each until assigned.
 */
using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToEvent")]

    public class CustomerToEvent

    {

        [DataMember]

        public long CustomerToEventId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public long CustomerId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        /// <summary>
        /// Stores the event's id only, not the event itself.
        /// </summary>
        [DataMember]

        public long EventId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }

    }

}
