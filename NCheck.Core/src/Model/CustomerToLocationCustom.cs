/*
 * Describes one customer-specific field used with locations: customer id, field name, value type
 * and display text, all strings serialized under the contract name given below. Nothing is
 * defaulted, so each property starts as null.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    /// <summary>
    /// The contract Name and Namespace, not the class name, define the serialized element, so
    /// renaming the class alone leaves the wire format unchanged.
    /// </summary>
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToLocationCustom")]

    public class CustomerToLocationCustom

    {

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
