/*
 * Links one customer to one task by id, with a separate row id, as a serializable record. It has
 * no constructor, so every id starts at 0.
 */
using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    /// <summary>
    /// Mirrors the three-id shape of CustomerToEvent, with TaskId in place of EventId.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToTask")]

    public class CustomerToTask

    {

        [DataMember]

        public long CustomerToTaskId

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



        [DataMember]

        public long TaskId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }

    }

}
