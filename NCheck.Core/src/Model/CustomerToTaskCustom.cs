/*
 * Describes one customer-specific field for tasks, carrying customer id, field name, value type
 * and display text as strings in a data contract with no behaviour of its own.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToTaskCustom")]

    public class CustomerToTaskCustom

    {

        /// <summary>
        /// This is a string, unlike the long CustomerId in CustomerToTask.
        /// </summary>
        [DataMember]

        public string CustomerId

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string FieldName

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        /// <summary>
        /// Kept as free text; nothing here restricts which type names it may hold.
        /// </summary>
        [DataMember]

        public string ValueType

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }



        [DataMember]

        public string DisplayText

        {

            [MethodImpl(MethodImplOptions.NoInlining)]

            get;

            [MethodImpl(MethodImplOptions.NoInlining)]

            set;

        }

    }

}
