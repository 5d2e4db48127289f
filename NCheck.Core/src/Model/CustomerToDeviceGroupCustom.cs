/*
 * Carries one field description for a customer's device groups: a numeric customer id, a field
 * name, a value type and display text, exchanged as a data contract. There is no constructor, so a
 * new instance holds 0 and null strings until set.
 */
using System;




using System.Runtime.CompilerServices;

using System.Runtime.Serialization;



namespace NCheck.Core.Model

{
    [DataContract(Namespace = "NCheck.Core.Model", Name = "CustomerToDeviceGroupCustom")]

    public class CustomerToDeviceGroupCustom

    {

        /// <summary>
        /// This is a long here, whereas the sibling Custom types carry CustomerId as a string.
        /// </summary>
        [DataMember]

        public long CustomerId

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
