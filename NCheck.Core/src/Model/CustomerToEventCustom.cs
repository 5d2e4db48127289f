/*
 * Describes one field of a customer's event data, with customer id, field name, value type and
 * display text as serializable strings. There is no validation, so any string, including null,
 * passes through unchanged.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToEventCustom")]

    public class CustomerToEventCustom

    {

        /// <summary>
        /// This is a string here, while CustomerToEvent keeps CustomerId as a long, so values
        /// compared across the two need converting.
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
